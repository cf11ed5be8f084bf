/*
 * Wraps the project operations of a remote SOAP service: listing the projects a user can reach,
 * and managing one project's categories, versions, attachments and custom field definitions. Each
 * remote operation has four members. A blocking method sends the request through Invoke and casts
 * the first result. Two Async overloads start the same request through InvokeAsync. A private
 * handler turns the completion into that operation's typed event. The shown methods keep no login
 * state, so every call carries the username and password again.
 */
namespace MantisConnect {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    public partial class MantisConnect : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The first attribute argument is the SOAPAction value, and the two literals are joined
        /// into one constant, so editing either half changes the action sent. RPC style wraps the
        /// arguments in an element named after the operation in the request namespace, and the
        /// reply is read from an element named return in the response namespace.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_projects_get_user_acces" +
            "sible", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ProjectData[] mc_projects_get_user_accessible(string username, string password) {
            // Invoke uses the name passed here to look up this class's method and its SOAP
            // metadata, so the name must match the C# method exactly. The array is serialized by
            // position against that method's parameters, so its order must follow the signature.
            // The call blocks until the reply arrives and raises a SoapException when the service
            // answers with a fault.
            object[] results = this.Invoke("mc_projects_get_user_accessible", new object[] {
                        username,
                        password});
            // Element 0 of the results holds the return value. Casting a null element to an array
            // yields null, so callers should test for null as well as for zero length.
            return ((ProjectData[])(results[0]));
        }
        
        /// <summary>
        /// Passes a null userState, so every call started through this overload reports the same
        /// UserState in the completion event and cannot be told apart from another pending one.
        /// </summary>
        public void mc_projects_get_user_accessibleAsync(string username, string password) {
            this.mc_projects_get_user_accessibleAsync(username, password, null);
        }
        
        public void mc_projects_get_user_accessibleAsync(string username, string password, object userState) {
            // The callback delegate is built on the first asynchronous call of this operation and
            // then reused by every later one. Its target is this instance's handler, so all
            // pending calls of the operation finish through the same method.
            if ((this.mc_projects_get_user_accessibleOperationCompleted == null)) {
                // SendOrPostCallback takes a single object argument; the asynchronous machinery
                // posts the completion data through it, and the handler casts that data back.
                this.mc_projects_get_user_accessibleOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_projects_get_user_accessibleOperationCompleted);
            }
            // InvokeAsync returns at once. The completion is posted through the synchronization
            // context that was current when the call started, so a call started on a UI thread
            // reports back on that thread. userState comes back unchanged in the event, and it is
            // also the key that CancelAsync takes to stop this one call.
            this.InvokeAsync("mc_projects_get_user_accessible", new object[] {
                        username,
                        password}, this.mc_projects_get_user_accessibleOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs once for each asynchronous call of this operation, whether that call succeeded,
        /// failed or was cancelled.
        /// </summary>
        private void Onmc_projects_get_user_accessibleOperationCompleted(object arg) {
            // With no subscriber on the event, the outcome, including any error, is dropped
            // without notice.
            if ((this.mc_projects_get_user_accessibleCompleted != null)) {
                // The argument is typed as object because of the SendOrPostCallback signature. The
                // base class posts InvokeCompletedEventArgs here, which carries the same results
                // array that the blocking method reads.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error holds the fault or transport failure that the blocking method would have
                // thrown, and Cancelled reports a CancelAsync. All four values are handed to the
                // operation's own event args type, and this proxy is the sender.
                this.mc_projects_get_user_accessibleCompleted(this, new mc_projects_get_user_accessibleCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// project_id is typed as string because XmlSerializer maps xsd:integer, which has no fixed
        /// size, to string. Pass decimal digits such as "7". In RPC style the parameter names
        /// become the element names in the request, so renaming a parameter changes what the
        /// service receives.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_categories" +
            "", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string[] mc_project_get_categories(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id) {
            // Three arguments are sent here, in the same order as the signature. A project_id
            // holding non-digits is still serialized and sent, so any checking falls to the
            // service's reply or fault.
            object[] results = this.Invoke("mc_project_get_categories", new object[] {
                        username,
                        password,
                        project_id});
            // Categories arrive as bare names. The add, delete and rename operations below also
            // identify a category by its name, so a name read here can be passed to them directly.
            return ((string[])(results[0]));
        }
        
        /// <summary>
        /// Delegates to the overload below with a null userState.
        /// </summary>
        public void mc_project_get_categoriesAsync(string username, string password, string project_id) {
            this.mc_project_get_categoriesAsync(username, password, project_id, null);
        }
        
        public void mc_project_get_categoriesAsync(string username, string password, string project_id, object userState) {
            // Built once and kept for every later categories request made by this proxy instance.
            if ((this.mc_project_get_categoriesOperationCompleted == null)) {
                this.mc_project_get_categoriesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_categoriesOperationCompleted);
            }
            // The argument array must list the values in the same order as the blocking method
            // above, because both paths are serialized against that method's signature.
            this.InvokeAsync("mc_project_get_categories", new object[] {
                        username,
                        password,
                        project_id}, this.mc_project_get_categoriesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion path for the categories request started through InvokeAsync.
        /// </summary>
        private void Onmc_project_get_categoriesOperationCompleted(object arg) {
            // An unsubscribed event means the category list, or the error that replaced it, is
            // discarded.
            if ((this.mc_project_get_categoriesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The typed event args receive the raw results array, and the string array is its
                // first element.
                this.mc_project_get_categoriesCompleted(this, new mc_project_get_categoriesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Both the project_id parameter and the reply are declared as xsd:integer, so both travel
        /// as strings of digits. The category itself is identified by its name, p_category_name,
        /// rather than by a number.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_add_category" +
            "", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_project_add_category(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id, string p_category_name) {
            // Four values are sent in signature order, and the category name goes last.
            object[] results = this.Invoke("mc_project_add_category", new object[] {
                        username,
                        password,
                        project_id,
                        p_category_name});
            // A reply element holding 12 comes back as the string "12". Parse it with a type wide
            // enough for the values the service issues, because xsd:integer sets no upper bound.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Same request without a userState, so the completion event carries null.
        /// </summary>
        public void mc_project_add_categoryAsync(string username, string password, string project_id, string p_category_name) {
            this.mc_project_add_categoryAsync(username, password, project_id, p_category_name, null);
        }
        
        public void mc_project_add_categoryAsync(string username, string password, string project_id, string p_category_name, object userState) {
            // The delegate for this operation is separate from the other operations' delegates, so
            // each operation raises only its own event.
            if ((this.mc_project_add_categoryOperationCompleted == null)) {
                this.mc_project_add_categoryOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_add_categoryOperationCompleted);
            }
            // The same four values, in the same order, as the blocking call.
            this.InvokeAsync("mc_project_add_category", new object[] {
                        username,
                        password,
                        project_id,
                        p_category_name}, this.mc_project_add_categoryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Receives the completion of an asynchronous add-category request.
        /// </summary>
        private void Onmc_project_add_categoryOperationCompleted(object arg) {
            // Without a handler attached, neither the reply nor a failure reaches the caller.
            if ((this.mc_project_add_categoryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Wraps the outcome for the add-category event, and the digit string stays at
                // index 0 of Results.
                this.mc_project_add_categoryCompleted(this, new mc_project_add_categoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Mirrors the add operation: the same four inputs and the same xsd:integer reply as a
        /// string. The category is again named rather than numbered.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_delete_category" +
            "", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_project_delete_category(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id, string p_category_name) {
            // The category to remove is matched by name within the given project_id.
            object[] results = this.Invoke("mc_project_delete_category", new object[] {
                        username,
                        password,
                        project_id,
                        p_category_name});
            // The reply is returned as the raw digit string, with no check on its value.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Convenience overload that supplies a null userState.
        /// </summary>
        public void mc_project_delete_categoryAsync(string username, string password, string project_id, string p_category_name) {
            this.mc_project_delete_categoryAsync(username, password, project_id, p_category_name, null);
        }
        
        public void mc_project_delete_categoryAsync(string username, string password, string project_id, string p_category_name, object userState) {
            // The lazy creation keeps a single delegate instance per proxy for delete-category
            // completions.
            if ((this.mc_project_delete_categoryOperationCompleted == null)) {
                this.mc_project_delete_categoryOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_delete_categoryOperationCompleted);
            }
            // The argument order matches the blocking delete method, which supplies the
            // serialization metadata.
            this.InvokeAsync("mc_project_delete_category", new object[] {
                        username,
                        password,
                        project_id,
                        p_category_name}, this.mc_project_delete_categoryOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for asynchronous category deletes.
        /// </summary>
        private void Onmc_project_delete_categoryOperationCompleted(object arg) {
            // The event is read here and invoked below, and nothing is raised if no handler is
            // attached.
            if ((this.mc_project_delete_categoryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The results, error, cancellation flag and caller token pass straight into the
                // delete-category event args.
                this.mc_project_delete_categoryCompleted(this, new mc_project_delete_categoryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes the current name, the new name and p_assigned_to. Like project_id, p_assigned_to
        /// is declared xsd:integer, so it must be passed as a string of digits.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_rename_categor" +
            "y_by_name", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_project_rename_category_by_name(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id, string p_category_name, string p_category_name_new, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string p_assigned_to) {
            // Six values are sent in signature order, and the old name comes before the new one;
            // swapping the two would send them the other way round.
            object[] results = this.Invoke("mc_project_rename_category_by_name", new object[] {
                        username,
                        password,
                        project_id,
                        p_category_name,
                        p_category_name_new,
                        p_assigned_to});
            // The xsd:integer reply comes back as a string, as with the add and delete operations.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards all six values plus a null userState.
        /// </summary>
        public void mc_project_rename_category_by_nameAsync(string username, string password, string project_id, string p_category_name, string p_category_name_new, string p_assigned_to) {
            this.mc_project_rename_category_by_nameAsync(username, password, project_id, p_category_name, p_category_name_new, p_assigned_to, null);
        }
        
        public void mc_project_rename_category_by_nameAsync(string username, string password, string project_id, string p_category_name, string p_category_name_new, string p_assigned_to, object userState) {
            // Built on first use for rename completions, then reused.
            if ((this.mc_project_rename_category_by_nameOperationCompleted == null)) {
                this.mc_project_rename_category_by_nameOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_rename_category_by_nameOperationCompleted);
            }
            // The order must match the six-parameter signature of the blocking rename method.
            this.InvokeAsync("mc_project_rename_category_by_name", new object[] {
                        username,
                        password,
                        project_id,
                        p_category_name,
                        p_category_name_new,
                        p_assigned_to}, this.mc_project_rename_category_by_nameOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs when an asynchronous rename finishes.
        /// </summary>
        private void Onmc_project_rename_category_by_nameOperationCompleted(object arg) {
            // Without a subscriber the rename outcome is ignored.
            if ((this.mc_project_rename_category_by_nameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the rename event with the outcome copied from the base class's completion
                // data.
                this.mc_project_rename_category_by_nameCompleted(this, new mc_project_rename_category_by_nameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns the full list of a project's versions as ProjectVersionData objects. The
        /// released and unreleased operations further down return the same element type.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_versions", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ProjectVersionData[] mc_project_get_versions(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id) {
            // Only the project_id selects which versions come back; the shown code sends no
            // filter.
            object[] results = this.Invoke("mc_project_get_versions", new object[] {
                        username,
                        password,
                        project_id});
            // The cast passes a null element through as a null array, the same as for the other
            // list operations.
            return ((ProjectVersionData[])(results[0]));
        }
        
        /// <summary>
        /// Delegates with a null userState.
        /// </summary>
        public void mc_project_get_versionsAsync(string username, string password, string project_id) {
            this.mc_project_get_versionsAsync(username, password, project_id, null);
        }
        
        public void mc_project_get_versionsAsync(string username, string password, string project_id, object userState) {
            // A single callback instance is kept for all get-versions completions.
            if ((this.mc_project_get_versionsOperationCompleted == null)) {
                this.mc_project_get_versionsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_versionsOperationCompleted);
            }
            // Sends the same three arguments, in the same order, as the blocking call.
            this.InvokeAsync("mc_project_get_versions", new object[] {
                        username,
                        password,
                        project_id}, this.mc_project_get_versionsOperationCompleted, userState);
        }
        
        /// <summary>
        /// The versions operations raise events whose names end in CompletedHandler, and this check
        /// reads that member.
        /// </summary>
        private void Onmc_project_get_versionsOperationCompleted(object arg) {
            // If that member is null, the version list or error is discarded.
            if ((this.mc_project_get_versionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Packs the outcome into the get-versions event args, where the array sits at
                // index 0 of Results.
                this.mc_project_get_versionsCompleted(this, new mc_project_get_versionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends a whole ProjectVersionData object. XmlSerializer writes its public fields and
        /// properties as SOAP-encoded child elements, and the reply is an xsd:integer returned as a
        /// string.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_version_add" +
            "", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_project_version_add(string username, string password, ProjectVersionData version) {
            // The version object goes last, after the credentials. No project_id is passed
            // separately, so the version object itself carries whatever the service needs to place
            // it.
            object[] results = this.Invoke("mc_project_version_add", new object[] {
                        username,
                        password,
                        version});
            // The reply is returned as a digit string and is not parsed here.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Passes the version object through unchanged, with a null userState.
        /// </summary>
        public void mc_project_version_addAsync(string username, string password, ProjectVersionData version) {
            this.mc_project_version_addAsync(username, password, version, null);
        }
        
        public void mc_project_version_addAsync(string username, string password, ProjectVersionData version, object userState) {
            // Lazily created once per proxy for version-add completions.
            if ((this.mc_project_version_addOperationCompleted == null)) {
                this.mc_project_version_addOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_version_addOperationCompleted);
            }
            // The version object is only queued for serialization here. Changing its fields before
            // the request is written may change what is sent, so leave it untouched until the call
            // completes.
            this.InvokeAsync("mc_project_version_add", new object[] {
                        username,
                        password,
                        version}, this.mc_project_version_addOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion path for asynchronous version adds.
        /// </summary>
        private void Onmc_project_version_addOperationCompleted(object arg) {
            // Nothing is raised when the add-version handler member is null.
            if ((this.mc_project_version_addCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the version-add outcome, including any SOAP fault, in the typed args.
                this.mc_project_version_addCompletedHandler(this, new mc_project_version_addCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Identifies the version by version_id, sent as xsd:integer digits, and sends the
        /// replacement data as a ProjectVersionData. The reply is a boolean.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_version_update" +
            "", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_project_version_update(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string version_id, ProjectVersionData version) {
            // version_id goes before the version object, following the signature.
            object[] results = this.Invoke("mc_project_version_update", new object[] {
                        username,
                        password,
                        version_id,
                        version});
            // The cast unboxes element 0 to bool, so the reply must contain a boolean; a null
            // element makes the cast throw instead of producing false.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Supplies a null userState to the overload below.
        /// </summary>
        public void mc_project_version_updateAsync(string username, string password, string version_id, ProjectVersionData version) {
            this.mc_project_version_updateAsync(username, password, version_id, version, null);
        }
        
        public void mc_project_version_updateAsync(string username, string password, string version_id, ProjectVersionData version, object userState) {
            // One delegate per proxy serves every version-update completion.
            if ((this.mc_project_version_updateOperationCompleted == null)) {
                this.mc_project_version_updateOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_version_updateOperationCompleted);
            }
            // The four values go in the same order as the blocking update method.
            this.InvokeAsync("mc_project_version_update", new object[] {
                        username,
                        password,
                        version_id,
                        version}, this.mc_project_version_updateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for asynchronous version updates.
        /// </summary>
        private void Onmc_project_version_updateOperationCompleted(object arg) {
            // With no subscriber, the boolean result and any error are dropped.
            if ((this.mc_project_version_updateCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the version-update event; the boolean stays boxed at index 0 of the
                // results passed in.
                this.mc_project_version_updateCompletedHandler(this, new mc_project_version_updateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Only the credentials and version_id are sent, and the reply is a boolean.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_version_delete" +
            "", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_project_version_delete(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string version_id) {
            // Three arguments are sent, and version_id must be a string of digits because of its
            // xsd:integer declaration.
            object[] results = this.Invoke("mc_project_version_delete", new object[] {
                        username,
                        password,
                        version_id});
            // Unboxes to bool like the update call, so an absent value throws rather than reading
            // as false.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload.
        /// </summary>
        public void mc_project_version_deleteAsync(string username, string password, string version_id) {
            this.mc_project_version_deleteAsync(username, password, version_id, null);
        }
        
        public void mc_project_version_deleteAsync(string username, string password, string version_id, object userState) {
            // Created on the first asynchronous delete of a version.
            if ((this.mc_project_version_deleteOperationCompleted == null)) {
                this.mc_project_version_deleteOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_version_deleteOperationCompleted);
            }
            // The argument order matches the blocking version-delete method.
            this.InvokeAsync("mc_project_version_delete", new object[] {
                        username,
                        password,
                        version_id}, this.mc_project_version_deleteOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion path for asynchronous version deletes.
        /// </summary>
        private void Onmc_project_version_deleteOperationCompleted(object arg) {
            // Silently does nothing when no handler is attached.
            if ((this.mc_project_version_deleteCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands the outcome to the version-delete event args.
                this.mc_project_version_deleteCompletedHandler(this, new mc_project_version_deleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The same request shape and the same ProjectVersionData array as get-versions, under a
        /// different operation name. Which versions it returns is decided by the service.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_released_v" +
            "ersions", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ProjectVersionData[] mc_project_get_released_versions(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id) {
            // Three arguments are sent, selected by project_id.
            object[] results = this.Invoke("mc_project_get_released_versions", new object[] {
                        username,
                        password,
                        project_id});
            // A null element gives a null array, which callers should check for.
            return ((ProjectVersionData[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload for released versions.
        /// </summary>
        public void mc_project_get_released_versionsAsync(string username, string password, string project_id) {
            this.mc_project_get_released_versionsAsync(username, password, project_id, null);
        }
        
        public void mc_project_get_released_versionsAsync(string username, string password, string project_id, object userState) {
            // This delegate is separate from the get-versions one, so released-version completions
            // raise only their own event.
            if ((this.mc_project_get_released_versionsOperationCompleted == null)) {
                this.mc_project_get_released_versionsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_released_versionsOperationCompleted);
            }
            // Same argument order as the blocking released-versions call.
            this.InvokeAsync("mc_project_get_released_versions", new object[] {
                        username,
                        password,
                        project_id}, this.mc_project_get_released_versionsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for released-version requests.
        /// </summary>
        private void Onmc_project_get_released_versionsOperationCompleted(object arg) {
            // Nothing happens if the handler member is null.
            if ((this.mc_project_get_released_versionsCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the array, error, cancellation flag and token in the typed args.
                this.mc_project_get_released_versionsCompletedHandler(this, new mc_project_get_released_versionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Mirrors the released-versions operation apart from the operation name and SOAPAction.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_unreleased" +
            "_versions", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ProjectVersionData[] mc_project_get_unreleased_versions(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id) {
            // Sends project_id the same way as the other per-project lists.
            object[] results = this.Invoke("mc_project_get_unreleased_versions", new object[] {
                        username,
                        password,
                        project_id});
            // Returns the cast array, which may be null.
            return ((ProjectVersionData[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload for unreleased versions.
        /// </summary>
        public void mc_project_get_unreleased_versionsAsync(string username, string password, string project_id) {
            this.mc_project_get_unreleased_versionsAsync(username, password, project_id, null);
        }
        
        public void mc_project_get_unreleased_versionsAsync(string username, string password, string project_id, object userState) {
            // One delegate per proxy for unreleased-version completions.
            if ((this.mc_project_get_unreleased_versionsOperationCompleted == null)) {
                this.mc_project_get_unreleased_versionsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_unreleased_versionsOperationCompleted);
            }
            // The argument order follows the blocking unreleased-versions method.
            this.InvokeAsync("mc_project_get_unreleased_versions", new object[] {
                        username,
                        password,
                        project_id}, this.mc_project_get_unreleased_versionsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for unreleased-version requests.
        /// </summary>
        private void Onmc_project_get_unreleased_versionsOperationCompleted(object arg) {
            // An unattached handler means the result is lost.
            if ((this.mc_project_get_unreleased_versionsCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the unreleased-versions event with the base class's outcome.
                this.mc_project_get_unreleased_versionsCompletedHandler(this, new mc_project_get_unreleased_versionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns ProjectAttachmentData records for one project. To get a file's bytes, call
        /// mc_project_attachment_get with a separate project_attachment_id.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_attachment" +
            "s", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ProjectAttachmentData[] mc_project_get_attachments(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id) {
            // project_id is the only selector sent besides the credentials.
            object[] results = this.Invoke("mc_project_get_attachments", new object[] {
                        username,
                        password,
                        project_id});
            // The array may be null, as with the other list casts.
            return ((ProjectAttachmentData[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload for the attachment list.
        /// </summary>
        public void mc_project_get_attachmentsAsync(string username, string password, string project_id) {
            this.mc_project_get_attachmentsAsync(username, password, project_id, null);
        }
        
        public void mc_project_get_attachmentsAsync(string username, string password, string project_id, object userState) {
            // Created lazily for attachment-list completions.
            if ((this.mc_project_get_attachmentsOperationCompleted == null)) {
                this.mc_project_get_attachmentsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_attachmentsOperationCompleted);
            }
            // The three values go in the same order as the blocking attachments call.
            this.InvokeAsync("mc_project_get_attachments", new object[] {
                        username,
                        password,
                        project_id}, this.mc_project_get_attachmentsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for attachment-list requests.
        /// </summary>
        private void Onmc_project_get_attachmentsOperationCompleted(object arg) {
            // Returns without raising anything when no handler is set.
            if ((this.mc_project_get_attachmentsCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the attachment-list outcome in the typed event args.
                this.mc_project_get_attachmentsCompletedHandler(this, new mc_project_get_attachmentsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Returns CustomFieldDefinitionData entries for the given project, in the same request
        /// shape as the other per-project reads.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_custom_f" +
            "ields", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public CustomFieldDefinitionData[] mc_project_get_custom_fields(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id) {
            // Sends the credentials and project_id.
            object[] results = this.Invoke("mc_project_get_custom_fields", new object[] {
                        username,
                        password,
                        project_id});
            // May return null, so check before iterating.
            return ((CustomFieldDefinitionData[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload for custom fields.
        /// </summary>
        public void mc_project_get_custom_fieldsAsync(string username, string password, string project_id) {
            this.mc_project_get_custom_fieldsAsync(username, password, project_id, null);
        }
        
        public void mc_project_get_custom_fieldsAsync(string username, string password, string project_id, object userState) {
            // One delegate per proxy serves all custom-field completions.
            if ((this.mc_project_get_custom_fieldsOperationCompleted == null)) {
                this.mc_project_get_custom_fieldsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_custom_fieldsOperationCompleted);
            }
            // The order matches the blocking custom-fields method.
            this.InvokeAsync("mc_project_get_custom_fields", new object[] {
                        username,
                        password,
                        project_id}, this.mc_project_get_custom_fieldsOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for custom-field requests.
        /// </summary>
        private void Onmc_project_get_custom_fieldsOperationCompleted(object arg) {
            // Nothing is raised when the handler member is null.
            if ((this.mc_project_get_custom_fieldsCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Packs the definitions array or error into the custom-fields event args.
                this.mc_project_get_custom_fieldsCompletedHandler(this, new mc_project_get_custom_fieldsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The reply is declared base64Binary, so the file travels as base64 text and XmlSerializer
        /// decodes it into raw bytes. The whole file is held in memory as one array.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_attachment_g" +
            "et", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="base64Binary")]
        public byte[] mc_project_attachment_get(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_attachment_id) {
            // The attachment is chosen by project_attachment_id, sent as an xsd:integer digit
            // string.
            object[] results = this.Invoke("mc_project_attachment_get", new object[] {
                        username,
                        password,
                        project_attachment_id});
            // The cast yields the decoded bytes, or null if the element is null.
            return ((byte[])(results[0]));
        }
        
        /// <summary>
        /// Null userState overload for downloading an attachment.
        /// </summary>
        public void mc_project_attachment_getAsync(string username, string password, string project_attachment_id) {
            this.mc_project_attachment_getAsync(username, password, project_attachment_id, null);
        }
        
        public void mc_project_attachment_getAsync(string username, string password, string project_attachment_id, object userState) {
            // Built once for attachment-download completions.
            if ((this.mc_project_attachment_getOperationCompleted == null)) {
                this.mc_project_attachment_getOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_attachment_getOperationCompleted);
            }
            // Same argument order as the blocking download call.
            this.InvokeAsync("mc_project_attachment_get", new object[] {
                        username,
                        password,
                        project_attachment_id}, this.mc_project_attachment_getOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for attachment downloads.
        /// </summary>
        private void Onmc_project_attachment_getOperationCompleted(object arg) {
            // Without a subscriber the downloaded bytes are discarded.
            if ((this.mc_project_attachment_getCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Forwards the byte array, at index 0 of Results, in the typed args.
                this.mc_project_attachment_getCompletedHandler(this, new mc_project_attachment_getCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Uploads a file with its name, title, description and file_type. content is sent as
        /// base64Binary, so each 3 bytes become 4 characters: a 3,000-byte file travels as 4,000
        /// characters of text. The reply is an xsd:integer returned as a string.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_attachment_a" +
            "dd", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_project_attachment_add(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id, string name, string title, string description, string file_type, [System.Xml.Serialization.SoapElementAttribute(DataType="base64Binary")] byte[] content) {
            // Eight values are sent in signature order, and the content bytes go last. Swapping
            // two of the string arguments would send each value under the wrong element name.
            object[] results = this.Invoke("mc_project_attachment_add", new object[] {
                        username,
                        password,
                        project_id,
                        name,
                        title,
                        description,
                        file_type,
                        content});
            // Returns the digit string from the reply unparsed.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards all eight values with a null userState.
        /// </summary>
        public void mc_project_attachment_addAsync(string username, string password, string project_id, string name, string title, string description, string file_type, byte[] content) {
            this.mc_project_attachment_addAsync(username, password, project_id, name, title, description, file_type, content, null);
        }
        
        public void mc_project_attachment_addAsync(string username, string password, string project_id, string name, string title, string description, string file_type, byte[] content, object userState) {
            // Created on the first asynchronous upload, then reused.
            if ((this.mc_project_attachment_addOperationCompleted == null)) {
                this.mc_project_attachment_addOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_attachment_addOperationCompleted);
            }
            // The byte array is only referenced here and serialized later, so leave it unchanged
            // until the upload completes.
            this.InvokeAsync("mc_project_attachment_add", new object[] {
                        username,
                        password,
                        project_id,
                        name,
                        title,
                        description,
                        file_type,
                        content}, this.mc_project_attachment_addOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for asynchronous uploads.
        /// </summary>
        private void Onmc_project_attachment_addOperationCompleted(object arg) {
            // With no handler attached, the reply and any error are dropped.
            if ((this.mc_project_attachment_addCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Raises the upload event with the base class's results, error, flag and token.
                this.mc_project_attachment_addCompletedHandler(this, new mc_project_attachment_addCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Deletes by project_attachment_id, sent as digits, and the reply is a boolean.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_attachment_d" +
            "elete", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_project_attachment_delete(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_attachment_id) {
            // Three arguments are sent, in signature order.
            object[] results = this.Invoke("mc_project_attachment_delete", new object[] {
                        username,
                        password,
                        project_attachment_id});
            // Unboxes element 0 to bool, so a missing value throws here rather than reading as
            // false.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Null userState overload for deleting an attachment.
        /// </summary>
        public void mc_project_attachment_deleteAsync(string username, string password, string project_attachment_id) {
            this.mc_project_attachment_deleteAsync(username, password, project_attachment_id, null);
        }
        
        public void mc_project_attachment_deleteAsync(string username, string password, string project_attachment_id, object userState) {
            // One delegate per proxy for attachment-delete completions.
            if ((this.mc_project_attachment_deleteOperationCompleted == null)) {
                this.mc_project_attachment_deleteOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_attachment_deleteOperationCompleted);
            }
            // Same argument order as the blocking attachment-delete method.
            this.InvokeAsync("mc_project_attachment_delete", new object[] {
                        username,
                        password,
                        project_attachment_id}, this.mc_project_attachment_deleteOperationCompleted, userState);
        }
        
        /// <summary>
        /// Completion handler for asynchronous attachment deletes.
        /// </summary>
        private void Onmc_project_attachment_deleteOperationCompleted(object arg) {
            // If the handler member is null, the result is not reported.
            if ((this.mc_project_attachment_deleteCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Hands the boolean outcome, or the error, to the attachment-delete event args.
                this.mc_project_attachment_deleteCompletedHandler(this, new mc_project_attachment_deleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
