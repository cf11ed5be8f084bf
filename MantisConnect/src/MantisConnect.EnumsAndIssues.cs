/*
 * Client for a SOAP issue-tracking service. Each remote operation has a blocking method, two
 * asynchronous overloads and a private completion handler. The blocking method packs its arguments
 * into an object array in the order the service expects, calls Invoke and casts element 0 of the
 * reply. The asynchronous overloads create one SendOrPostCallback per operation on first use,
 * start InvokeAsync with it and return at once; when the reply arrives, the handler forwards
 * results, error, cancellation flag and user state to that operation's Completed handlers. No
 * session is kept: the username and password travel as ordinary parameters in every request.
 */
namespace MantisConnect {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    
    
    public partial class MantisConnect : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <summary>
        /// Blocking call for the severity list. The action value (two literals joined into one
        /// string) and the request and response namespaces are sent as written and identify the
        /// operation on the wire. The reply element named return becomes this method's ObjectRef
        /// array.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_severiti" +
            "es", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_severities(string username, string password) {
            // Invoke serialises the array by position under this operation name and blocks until
            // the reply arrives. An error reply is thrown as SoapException and a transport failure
            // as WebException, so the return line is then never reached.
            object[] results = this.Invoke("mc_enum_severities", new object[] {
                        username,
                        password});
            // Element 0 holds the return value, and with no out parameters nothing follows it. If
            // element 0 is null the cast yields null, so callers should check for null as well as
            // for an empty array.
            return ((ObjectRef[])(results[0]));
        }

        /// <summary>
        /// Passes null as the user state, so handlers of mc_enum_severitiesCompleted cannot tell
        /// apart calls made through this overload.
        /// </summary>
        public void mc_enum_severitiesAsync(string username, string password) {
            this.mc_enum_severitiesAsync(username, password, null);
        }

        /// <summary>
        /// Returns at once, and the result is reported only through mc_enum_severitiesCompleted.
        /// userState comes back unchanged in the completion arguments, which lets a caller match
        /// each reply to its request.
        /// </summary>
        public void mc_enum_severitiesAsync(string username, string password, object userState) {
            // The callback delegate is created on the first asynchronous call and kept, so later
            // calls reuse the same instance.
            if ((this.mc_enum_severitiesOperationCompleted == null)) {
                this.mc_enum_severitiesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_severitiesOperationCompleted);
            }
            // InvokeAsync captures the synchronization context current at this point, so the
            // completion handler below later runs on it, for example on the UI thread of a forms
            // application.
            this.InvokeAsync("mc_enum_severities", new object[] {
                        username,
                        password}, this.mc_enum_severitiesOperationCompleted, userState);
        }

        /// <summary>
        /// Called once for every mc_enum_severitiesAsync request, whether it succeeded, failed or
        /// was cancelled.
        /// </summary>
        private void Onmc_enum_severitiesOperationCompleted(object arg) {
            // With no handler attached, the reply and any error are dropped without notice.
            if ((this.mc_enum_severitiesCompleted != null)) {
                // InvokeAsync always hands its callback an InvokeCompletedEventArgs, so this cast
                // holds for every call started above.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are passed on as received. No cast of
                // the result happens here, unlike in the blocking method.
                this.mc_enum_severitiesCompleted(this, new mc_enum_severitiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches the reproducibility values. It takes only the login, so identical calls return
        /// whatever list the server holds at that moment.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_reproduc" +
            "ibilities", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_reproducibilities(string username, string password) {
            // The username and password go into the SOAP body as ordinary parameters on every
            // call; this method keeps no session between calls.
            object[] results = this.Invoke("mc_enum_reproducibilities", new object[] {
                        username,
                        password});
            return ((ObjectRef[])(results[0]));
        }

        /// <summary>
        /// Same as the full overload with a null userState.
        /// </summary>
        public void mc_enum_reproducibilitiesAsync(string username, string password) {
            this.mc_enum_reproducibilitiesAsync(username, password, null);
        }

        /// <summary>
        /// A failed exchange is reported to mc_enum_reproducibilitiesCompleted through the Error
        /// property of the completion arguments.
        /// </summary>
        public void mc_enum_reproducibilitiesAsync(string username, string password, object userState) {
            if ((this.mc_enum_reproducibilitiesOperationCompleted == null)) {
                this.mc_enum_reproducibilitiesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_reproducibilitiesOperationCompleted);
            }
            // InvokeAsync finds the serialisation metadata by this name, so it must exactly match
            // the name of the attributed blocking method.
            this.InvokeAsync("mc_enum_reproducibilities", new object[] {
                        username,
                        password}, this.mc_enum_reproducibilitiesOperationCompleted, userState);
        }

        private void Onmc_enum_reproducibilitiesOperationCompleted(object arg) {
            if ((this.mc_enum_reproducibilitiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Cancelled is set when the call was stopped with CancelAsync before it finished.
                this.mc_enum_reproducibilitiesCompleted(this, new mc_enum_reproducibilitiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches the projection values using the same request shape as the other enumeration
        /// calls: two strings in, an ObjectRef array out.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_projecti" +
            "ons", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_projections(string username, string password) {
            // Array positions decide which parameter element each value fills. Swapping username
            // and password here would put the password value in the username element.
            object[] results = this.Invoke("mc_enum_projections", new object[] {
                        username,
                        password});
            return ((ObjectRef[])(results[0]));
        }

        public void mc_enum_projectionsAsync(string username, string password) {
            this.mc_enum_projectionsAsync(username, password, null);
        }

        /// <summary>
        /// Several requests may be in flight on one proxy at once. Each completes separately, and
        /// all are delivered to the one mc_enum_projectionsCompleted handler list.
        /// </summary>
        public void mc_enum_projectionsAsync(string username, string password, object userState) {
            if ((this.mc_enum_projectionsOperationCompleted == null)) {
                this.mc_enum_projectionsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_projectionsOperationCompleted);
            }
            this.InvokeAsync("mc_enum_projections", new object[] {
                        username,
                        password}, this.mc_enum_projectionsOperationCompleted, userState);
        }

        private void Onmc_enum_projectionsOperationCompleted(object arg) {
            // Only handlers attached at the moment the reply is processed are notified.
            if ((this.mc_enum_projectionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_enum_projectionsCompleted(this, new mc_enum_projectionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches the ETA values as ObjectRef items. This action string fits in one literal, which
        /// changes nothing about what is sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_etas", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_etas(string username, string password) {
            // Blocks the calling thread for the whole round trip, so on a UI thread the interface
            // stops responding until it returns; the Async overloads avoid this.
            object[] results = this.Invoke("mc_enum_etas", new object[] {
                        username,
                        password});
            // The serializer already built element 0 from the declared return type, so this cast
            // only restores the static type.
            return ((ObjectRef[])(results[0]));
        }

        public void mc_enum_etasAsync(string username, string password) {
            this.mc_enum_etasAsync(username, password, null);
        }

        /// <summary>
        /// The outcome arrives later through mc_enum_etasCompleted, so anything the caller needs
        /// for matching replies to requests should travel in userState.
        /// </summary>
        public void mc_enum_etasAsync(string username, string password, object userState) {
            if ((this.mc_enum_etasOperationCompleted == null)) {
                this.mc_enum_etasOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_etasOperationCompleted);
            }
            this.InvokeAsync("mc_enum_etas", new object[] {
                        username,
                        password}, this.mc_enum_etasOperationCompleted, userState);
        }

        private void Onmc_enum_etasOperationCompleted(object arg) {
            if ((this.mc_enum_etasCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // A new arguments object is built for each completion and shared by all handlers
                // attached at that moment.
                this.mc_enum_etasCompleted(this, new mc_enum_etasCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches the resolution values in the order the server returns them; nothing here sorts
        /// or filters the list.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_resoluti" +
            "ons", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_resolutions(string username, string password) {
            // Any exception from Invoke reaches the caller unchanged, because this method adds no
            // handling of its own.
            object[] results = this.Invoke("mc_enum_resolutions", new object[] {
                        username,
                        password});
            return ((ObjectRef[])(results[0]));
        }

        public void mc_enum_resolutionsAsync(string username, string password) {
            // Equivalent to the full overload with a null userState.
            this.mc_enum_resolutionsAsync(username, password, null);
        }

        public void mc_enum_resolutionsAsync(string username, string password, object userState) {
            // The first asynchronous call allocates the delegate, and the field then stays set for
            // the life of the proxy.
            if ((this.mc_enum_resolutionsOperationCompleted == null)) {
                this.mc_enum_resolutionsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_resolutionsOperationCompleted);
            }
            this.InvokeAsync("mc_enum_resolutions", new object[] {
                        username,
                        password}, this.mc_enum_resolutionsOperationCompleted, userState);
        }

        private void Onmc_enum_resolutionsOperationCompleted(object arg) {
            if ((this.mc_enum_resolutionsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Handlers receive this proxy as the sender, so one handler can serve several
                // proxy instances and tell them apart.
                this.mc_enum_resolutionsCompleted(this, new mc_enum_resolutionsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches the access level values as ObjectRef items, using only the login.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_access_l" +
            "evels", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_access_levels(string username, string password) {
            // The operation name given to Invoke must match that of the attributed method, because
            // the framework finds the call's metadata by this name.
            object[] results = this.Invoke("mc_enum_access_levels", new object[] {
                        username,
                        password});
            // Only element 0 is read, and a null there reaches the caller as a null array.
            return ((ObjectRef[])(results[0]));
        }

        public void mc_enum_access_levelsAsync(string username, string password) {
            this.mc_enum_access_levelsAsync(username, password, null);
        }

        /// <summary>
        /// Each operation has its own callback field and handler names, so completions of different
        /// operations never mix.
        /// </summary>
        public void mc_enum_access_levelsAsync(string username, string password, object userState) {
            if ((this.mc_enum_access_levelsOperationCompleted == null)) {
                this.mc_enum_access_levelsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_access_levelsOperationCompleted);
            }
            this.InvokeAsync("mc_enum_access_levels", new object[] {
                        username,
                        password}, this.mc_enum_access_levelsOperationCompleted, userState);
        }

        private void Onmc_enum_access_levelsOperationCompleted(object arg) {
            // A caller that needs the outcome must attach to mc_enum_access_levelsCompleted before
            // calling the Async overload, or the reply is lost.
            if ((this.mc_enum_access_levelsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_enum_access_levelsCompleted(this, new mc_enum_access_levelsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches the project status values. The action value is split over two literals that join
        /// into one string before it is sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_project" +
            "_status", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_project_status(string username, string password) {
            object[] results = this.Invoke("mc_enum_project_status", new object[] {
                        username,
                        password});
            return ((ObjectRef[])(results[0]));
        }

        public void mc_enum_project_statusAsync(string username, string password) {
            this.mc_enum_project_statusAsync(username, password, null);
        }

        /// <summary>
        /// userState may be any object, including null. It is not sent to the server and only comes
        /// back in the completion arguments.
        /// </summary>
        public void mc_enum_project_statusAsync(string username, string password, object userState) {
            if ((this.mc_enum_project_statusOperationCompleted == null)) {
                this.mc_enum_project_statusOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_project_statusOperationCompleted);
            }
            this.InvokeAsync("mc_enum_project_status", new object[] {
                        username,
                        password}, this.mc_enum_project_statusOperationCompleted, userState);
        }

        private void Onmc_enum_project_statusOperationCompleted(object arg) {
            // With no handler attached nobody is notified, although the request itself was still
            // sent to the server.
            if ((this.mc_enum_project_statusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The arguments class is specific to this operation, so a handler for project
                // status never receives another operation's data.
                this.mc_enum_project_statusCompleted(this, new mc_enum_project_statusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches the project view state values with the same two-string request as the other
        /// enumeration calls.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_project" +
            "_view_states", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_project_view_states(string username, string password) {
            object[] results = this.Invoke("mc_enum_project_view_states", new object[] {
                        username,
                        password});
            return ((ObjectRef[])(results[0]));
        }

        public void mc_enum_project_view_statesAsync(string username, string password) {
            // Delegates to the full overload, supplying null as userState.
            this.mc_enum_project_view_statesAsync(username, password, null);
        }

        public void mc_enum_project_view_statesAsync(string username, string password, object userState) {
            if ((this.mc_enum_project_view_statesOperationCompleted == null)) {
                this.mc_enum_project_view_statesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_project_view_statesOperationCompleted);
            }
            // The two arguments after the parameter array are the completion callback and the
            // caller's state.
            this.InvokeAsync("mc_enum_project_view_states", new object[] {
                        username,
                        password}, this.mc_enum_project_view_statesOperationCompleted, userState);
        }

        private void Onmc_enum_project_view_statesOperationCompleted(object arg) {
            if ((this.mc_enum_project_view_statesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Error is null on success, and Cancelled is set when the call was stopped with
                // CancelAsync.
                this.mc_enum_project_view_statesCompleted(this, new mc_enum_project_view_statesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches the view state values. This is a separate operation from the project view states
        /// call, although the request has the same shape.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_view_sta" +
            "tes", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_view_states(string username, string password) {
            object[] results = this.Invoke("mc_enum_view_states", new object[] {
                        username,
                        password});
            return ((ObjectRef[])(results[0]));
        }

        public void mc_enum_view_statesAsync(string username, string password) {
            this.mc_enum_view_statesAsync(username, password, null);
        }

        /// <summary>
        /// Returns immediately; mc_enum_view_statesCompleted later reports the list, an error or a
        /// cancellation.
        /// </summary>
        public void mc_enum_view_statesAsync(string username, string password, object userState) {
            // This field is empty on first use, so a callback bound to the handler below is
            // created and cached.
            if ((this.mc_enum_view_statesOperationCompleted == null)) {
                this.mc_enum_view_statesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_view_statesOperationCompleted);
            }
            this.InvokeAsync("mc_enum_view_states", new object[] {
                        username,
                        password}, this.mc_enum_view_statesOperationCompleted, userState);
        }

        private void Onmc_enum_view_statesOperationCompleted(object arg) {
            if ((this.mc_enum_view_statesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Handlers should check Error and Cancelled before using Results.
                this.mc_enum_view_statesCompleted(this, new mc_enum_view_statesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches the custom field type values as ObjectRef items. Like every enumeration call
        /// here, it needs only the login.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_custom_f" +
            "ield_types", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_custom_field_types(string username, string password) {
            // The login is the whole request; no project or issue argument narrows the list.
            object[] results = this.Invoke("mc_enum_custom_field_types", new object[] {
                        username,
                        password});
            // A non-null reply of length zero means the server returned an empty list.
            return ((ObjectRef[])(results[0]));
        }

        public void mc_enum_custom_field_typesAsync(string username, string password) {
            this.mc_enum_custom_field_typesAsync(username, password, null);
        }

        /// <summary>
        /// Follows the pattern of the other enumeration calls: cached callback, then InvokeAsync
        /// with the two credentials.
        /// </summary>
        public void mc_enum_custom_field_typesAsync(string username, string password, object userState) {
            if ((this.mc_enum_custom_field_typesOperationCompleted == null)) {
                this.mc_enum_custom_field_typesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_custom_field_typesOperationCompleted);
            }
            this.InvokeAsync("mc_enum_custom_field_types", new object[] {
                        username,
                        password}, this.mc_enum_custom_field_typesOperationCompleted, userState);
        }

        private void Onmc_enum_custom_field_typesOperationCompleted(object arg) {
            if ((this.mc_enum_custom_field_typesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results holds the raw object array from InvokeAsync, and its element 0 holds the
                // list when Error is null.
                this.mc_enum_custom_field_typesCompleted(this, new mc_enum_custom_field_typesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Takes an enumeration name as a third argument and returns the server's answer as one raw
        /// string rather than as ObjectRef items, so callers must parse it themselves.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_get", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string mc_enum_get(string username, string password, string enumeration) {
            // The enumeration name, in third place, is what distinguishes this request, and its
            // position must stay third.
            object[] results = this.Invoke("mc_enum_get", new object[] {
                        username,
                        password,
                        enumeration});
            // A null element gives a null string, which is a different result from an empty
            // string.
            return ((string)(results[0]));
        }

        public void mc_enum_getAsync(string username, string password, string enumeration) {
            this.mc_enum_getAsync(username, password, enumeration, null);
        }

        public void mc_enum_getAsync(string username, string password, string enumeration, object userState) {
            // This operation's callback is cached separately from those of the typed enumeration
            // calls.
            if ((this.mc_enum_getOperationCompleted == null)) {
                this.mc_enum_getOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_getOperationCompleted);
            }
            this.InvokeAsync("mc_enum_get", new object[] {
                        username,
                        password,
                        enumeration}, this.mc_enum_getOperationCompleted, userState);
        }

        private void Onmc_enum_getOperationCompleted(object arg) {
            if ((this.mc_enum_getCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Handlers receive the string reply through mc_enum_getCompletedEventArgs, and
                // Results still holds it as element 0.
                this.mc_enum_getCompleted(this, new mc_enum_getCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Asks whether an issue exists. issue_id is a string marked as XML Schema integer, so it
        /// must hold a decimal integer such as "42"; this also allows ids beyond the range of int
        /// to be sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_exists", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_issue_exists(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_id) {
            // The id goes third, after the credentials, matching the parameter order in the
            // signature.
            object[] results = this.Invoke("mc_issue_exists", new object[] {
                        username,
                        password,
                        issue_id});
            // The boolean arrives boxed, so unboxing a null element would throw
            // NullReferenceException rather than give false.
            return ((bool)(results[0]));
        }

        public void mc_issue_existsAsync(string username, string password, string issue_id) {
            this.mc_issue_existsAsync(username, password, issue_id, null);
        }

        /// <summary>
        /// Follows the same flow as the blocking call, but the answer is reported through
        /// mc_issue_existsCompleted.
        /// </summary>
        public void mc_issue_existsAsync(string username, string password, string issue_id, object userState) {
            if ((this.mc_issue_existsOperationCompleted == null)) {
                this.mc_issue_existsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_existsOperationCompleted);
            }
            this.InvokeAsync("mc_issue_exists", new object[] {
                        username,
                        password,
                        issue_id}, this.mc_issue_existsOperationCompleted, userState);
        }

        private void Onmc_issue_existsOperationCompleted(object arg) {
            if ((this.mc_issue_existsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // A failed call and a false answer can be told apart here: a failure sets Error,
                // while false is an ordinary result.
                this.mc_issue_existsCompleted(this, new mc_issue_existsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Fetches a complete issue as IssueData, for an id given as an integer string.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_get", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public IssueData mc_issue_get(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_id) {
            object[] results = this.Invoke("mc_issue_get", new object[] {
                        username,
                        password,
                        issue_id});
            // The returned IssueData is a new object built from the reply. Changing it does not
            // affect the server until it is sent through mc_issue_update.
            return ((IssueData)(results[0]));
        }

        public void mc_issue_getAsync(string username, string password, string issue_id) {
            this.mc_issue_getAsync(username, password, issue_id, null);
        }

        /// <summary>
        /// Pass a distinct userState to tell the replies apart when several issues are fetched at
        /// once.
        /// </summary>
        public void mc_issue_getAsync(string username, string password, string issue_id, object userState) {
            if ((this.mc_issue_getOperationCompleted == null)) {
                this.mc_issue_getOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_getOperationCompleted);
            }
            this.InvokeAsync("mc_issue_get", new object[] {
                        username,
                        password,
                        issue_id}, this.mc_issue_getOperationCompleted, userState);
        }

        private void Onmc_issue_getOperationCompleted(object arg) {
            if ((this.mc_issue_getCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Each completion carries one issue, and handlers match it to its request through
                // UserState.
                this.mc_issue_getCompleted(this, new mc_issue_getCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Both project_id and the returned id are XML Schema integers carried as strings. A reply
        /// of "1024" must be parsed before comparing, because as strings "999" sorts after "1024".
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_get_bigg" +
            "est_id", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_issue_get_biggest_id(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id) {
            // project_id goes third and, like the issue ids, must be a decimal integer string.
            object[] results = this.Invoke("mc_issue_get_biggest_id", new object[] {
                        username,
                        password,
                        project_id});
            // The id comes back as text, and the caller must parse it to a number.
            return ((string)(results[0]));
        }

        public void mc_issue_get_biggest_idAsync(string username, string password, string project_id) {
            this.mc_issue_get_biggest_idAsync(username, password, project_id, null);
        }

        /// <summary>
        /// Completion is reported through mc_issue_get_biggest_idCompleted, with the id string in
        /// Results.
        /// </summary>
        public void mc_issue_get_biggest_idAsync(string username, string password, string project_id, object userState) {
            if ((this.mc_issue_get_biggest_idOperationCompleted == null)) {
                this.mc_issue_get_biggest_idOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_get_biggest_idOperationCompleted);
            }
            this.InvokeAsync("mc_issue_get_biggest_id", new object[] {
                        username,
                        password,
                        project_id}, this.mc_issue_get_biggest_idOperationCompleted, userState);
        }

        private void Onmc_issue_get_biggest_idOperationCompleted(object arg) {
            if ((this.mc_issue_get_biggest_idCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_get_biggest_idCompleted(this, new mc_issue_get_biggest_idCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Looks up an issue id by its summary text. The id comes back as an integer string, as in
        /// the biggest-id call.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_get_id_" +
            "from_summary", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_issue_get_id_from_summary(string username, string password, string summary) {
            // The summary is sent as a plain string, and the serializer escapes XML characters
            // such as < and &.
            object[] results = this.Invoke("mc_issue_get_id_from_summary", new object[] {
                        username,
                        password,
                        summary});
            return ((string)(results[0]));
        }

        public void mc_issue_get_id_from_summaryAsync(string username, string password, string summary) {
            this.mc_issue_get_id_from_summaryAsync(username, password, summary, null);
        }

        public void mc_issue_get_id_from_summaryAsync(string username, string password, string summary, object userState) {
            if ((this.mc_issue_get_id_from_summaryOperationCompleted == null)) {
                this.mc_issue_get_id_from_summaryOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_get_id_from_summaryOperationCompleted);
            }
            this.InvokeAsync("mc_issue_get_id_from_summary", new object[] {
                        username,
                        password,
                        summary}, this.mc_issue_get_id_from_summaryOperationCompleted, userState);
        }

        private void Onmc_issue_get_id_from_summaryOperationCompleted(object arg) {
            if ((this.mc_issue_get_id_from_summaryCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The id string for the matching summary arrives in Results when Error is null.
                this.mc_issue_get_id_from_summaryCompleted(this, new mc_issue_get_id_from_summaryCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Creates an issue from the given IssueData and returns the new id as an integer string.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_add", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_issue_add(string username, string password, IssueData issue) {
            // The IssueData is serialised during Invoke, so changes made to it after this method
            // returns are not sent.
            object[] results = this.Invoke("mc_issue_add", new object[] {
                        username,
                        password,
                        issue});
            // The new id is text and must be parsed before use as a number, for example "17" to
            // 17.
            return ((string)(results[0]));
        }

        public void mc_issue_addAsync(string username, string password, IssueData issue) {
            this.mc_issue_addAsync(username, password, issue, null);
        }

        /// <summary>
        /// The new issue's id is delivered through mc_issue_addCompleted; a failure sets Error
        /// instead.
        /// </summary>
        public void mc_issue_addAsync(string username, string password, IssueData issue, object userState) {
            if ((this.mc_issue_addOperationCompleted == null)) {
                this.mc_issue_addOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_addOperationCompleted);
            }
            this.InvokeAsync("mc_issue_add", new object[] {
                        username,
                        password,
                        issue}, this.mc_issue_addOperationCompleted, userState);
        }

        private void Onmc_issue_addOperationCompleted(object arg) {
            if ((this.mc_issue_addCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Handlers should read the new id only when Error is null and Cancelled is false.
                this.mc_issue_addCompleted(this, new mc_issue_addCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Updates one issue: issueId names the target, issue carries the new values, and the bool
        /// reply gives the server's result. Unlike the other calls, this parameter is named
        /// issueId, and in RPC style the parameter name becomes the element that is sent, so
        /// renaming it changes the request.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_update", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_issue_update(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issueId, IssueData issue) {
            // The four elements follow the signature order: the two credentials, the target id,
            // then the issue data.
            object[] results = this.Invoke("mc_issue_update", new object[] {
                        username,
                        password,
                        issueId,
                        issue});
            // Unboxing a null element here would throw NullReferenceException.
            return ((bool)(results[0]));
        }

        public void mc_issue_updateAsync(string username, string password, string issueId, IssueData issue) {
            this.mc_issue_updateAsync(username, password, issueId, issue, null);
        }

        /// <summary>
        /// The target id and issue data are passed to InvokeAsync unchanged, along with the
        /// credentials.
        /// </summary>
        public void mc_issue_updateAsync(string username, string password, string issueId, IssueData issue, object userState) {
            if ((this.mc_issue_updateOperationCompleted == null)) {
                this.mc_issue_updateOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_updateOperationCompleted);
            }
            this.InvokeAsync("mc_issue_update", new object[] {
                        username,
                        password,
                        issueId,
                        issue}, this.mc_issue_updateOperationCompleted, userState);
        }

        private void Onmc_issue_updateOperationCompleted(object arg) {
            if ((this.mc_issue_updateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // A true or false result arrives in Results, while transport or server errors
                // arrive in Error.
                this.mc_issue_updateCompleted(this, new mc_issue_updateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Sets the tags of one issue from a TagData array, with issue_id given as an integer
        /// string; the bool reply reports the outcome.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_set_tag" +
            "s", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_issue_set_tags(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_id, TagData[] tags) {
            // The whole tag array is passed as a single element, which the serializer encodes as a
            // SOAP array.
            object[] results = this.Invoke("mc_issue_set_tags", new object[] {
                        username,
                        password,
                        issue_id,
                        tags});
            // As with the other boolean calls, a null element would throw on unboxing.
            return ((bool)(results[0]));
        }

        public void mc_issue_set_tagsAsync(string username, string password, string issue_id, TagData[] tags) {
            this.mc_issue_set_tagsAsync(username, password, issue_id, tags, null);
        }

        /// <summary>
        /// Completion goes to mc_issue_set_tagsCompleted; userState helps match replies when tags
        /// are set on several issues at once.
        /// </summary>
        public void mc_issue_set_tagsAsync(string username, string password, string issue_id, TagData[] tags, object userState) {
            if ((this.mc_issue_set_tagsOperationCompleted == null)) {
                this.mc_issue_set_tagsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_set_tagsOperationCompleted);
            }
            this.InvokeAsync("mc_issue_set_tags", new object[] {
                        username,
                        password,
                        issue_id,
                        tags}, this.mc_issue_set_tagsOperationCompleted, userState);
        }

        private void Onmc_issue_set_tagsOperationCompleted(object arg) {
            if ((this.mc_issue_set_tagsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Handlers receive the bool result, an error or a cancellation for one tag update.
                this.mc_issue_set_tagsCompleted(this, new mc_issue_set_tagsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
