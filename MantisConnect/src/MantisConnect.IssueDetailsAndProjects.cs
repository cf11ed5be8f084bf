/*
 * Exposes remote issue, note, relationship, attachment and project operations of a SOAP service as
 * methods on the MantisConnect client proxy. Each operation has a blocking method, which passes
 * its arguments to the inherited Invoke and casts the first result, and two async overloads, which
 * post the same argument array through InvokeAsync. Async completion goes through a per-operation
 * SendOrPostCallback field that is created on first use. That callback reaches a private handler,
 * which wraps the InvokeCompletedEventArgs in a typed event-args object and raises the matching
 * Completed event. Credentials travel with every call as the first two arguments; the proxy does
 * not hold them between calls.
 */
namespace MantisConnect {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    
    
    public partial class MantisConnect : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// Invoke finds the SOAP method by its name string, so "mc_issue_delete" must stay equal to
        /// this C# method's name. The SoapRpcMethod attribute supplies the action and the request
        /// and response namespaces. issue_id goes on the wire as an xsd:integer held in a string,
        /// for example "17". That type has no size limit, which is why the proxy does not use int.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_delete", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_issue_delete(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_id) {
            // The array order must match the signature's parameter order, because Invoke
            // serializes the values by position against the method's parameters. A SOAP fault from
            // the server is thrown here as a SoapException before any result is read.
            object[] results = this.Invoke("mc_issue_delete", new object[] {
                        username,
                        password,
                        issue_id});
            // results[0] holds the element named "return". The cast throws InvalidCastException if
            // that element deserialized to anything other than a boolean.
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// Forwards with a null userState, so the completion event will report a null UserState and
        /// cannot tell overlapping calls of this operation apart.
        /// </summary>
        public void mc_issue_deleteAsync(string username, string password, string issue_id) {
            this.mc_issue_deleteAsync(username, password, issue_id, null);
        }
        
        /// <summary>
        /// Starts the request without blocking the caller. userState comes back unchanged as
        /// UserState on the completion event, and it is the token that CancelAsync uses to pick out
        /// this pending call, so give each concurrent call its own object.
        /// </summary>
        public void mc_issue_deleteAsync(string username, string password, string issue_id, object userState) {
            // The delegate is built on the first async call and reused by every later one on this
            // proxy instance; the null check stops it from being rebuilt each time.
            if ((this.mc_issue_deleteOperationCompleted == null)) {
                this.mc_issue_deleteOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_deleteOperationCompleted);
            }
            // InvokeAsync captures the caller's synchronization context, so in a UI application
            // the callback is posted back to the thread that started the call. The argument array
            // follows the same positional rule as the blocking method.
            this.InvokeAsync("mc_issue_delete", new object[] {
                        username,
                        password,
                        issue_id}, this.mc_issue_deleteOperationCompleted, userState);
        }
        
        /// <summary>
        /// Runs once the request has ended, whether it succeeded, failed or was cancelled. arg is
        /// always the InvokeCompletedEventArgs that the base class built for this call.
        /// </summary>
        private void Onmc_issue_deleteOperationCompleted(object arg) {
            // The subscriber check happens at completion time, not when the call starts. A handler
            // attached after the async call but before it finishes still fires, and with no
            // handler the outcome, including any error, is dropped.
            if ((this.mc_issue_deleteCompleted != null)) {
                // The cast is sound because InvokeAsync was given this handler's callback, and the
                // base class passes only InvokeCompletedEventArgs to it.
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Results, Error, Cancelled and UserState are copied across unchanged. The sender
                // is this proxy, so one handler can serve several proxy instances and still tell
                // them apart.
                this.mc_issue_deleteCompleted(this, new mc_issue_deleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The return element is typed xsd:integer and arrives as a string. Parsing it with
        /// int.Parse would throw OverflowException for a value above 2147483647, so choose the
        /// target type with care.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_note_add", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_issue_note_add(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_id, IssueNoteData note) {
            // The note object is serialized while Invoke runs, so changes made to it after this
            // call returns do not affect the request that was sent.
            object[] results = this.Invoke("mc_issue_note_add", new object[] {
                        username,
                        password,
                        issue_id,
                        note});
            // A string result is handed back exactly as the server sent it, with no trimming or
            // numeric check on the client.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Same as the full overload, with a null userState, so results of overlapping add-note
        /// calls arrive without anything to tell them apart.
        /// </summary>
        public void mc_issue_note_addAsync(string username, string password, string issue_id, IssueNoteData note) {
            this.mc_issue_note_addAsync(username, password, issue_id, note, null);
        }
        
        /// <summary>
        /// The same note object can be passed to overlapping calls, but each call serializes it
        /// only when its request is sent, so mutating it in between changes what later calls send.
        /// </summary>
        public void mc_issue_note_addAsync(string username, string password, string issue_id, IssueNoteData note, object userState) {
            // The callback is built once and reused, just as for the other operations; every
            // add-note completion on this proxy goes through
            // Onmc_issue_note_addOperationCompleted.
            if ((this.mc_issue_note_addOperationCompleted == null)) {
                this.mc_issue_note_addOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_note_addOperationCompleted);
            }
            this.InvokeAsync("mc_issue_note_add", new object[] {
                        username,
                        password,
                        issue_id,
                        note}, this.mc_issue_note_addOperationCompleted, userState);
        }
        
        /// <summary>
        /// Turns the untyped callback argument into the typed mc_issue_note_addCompleted
        /// notification.
        /// </summary>
        private void Onmc_issue_note_addOperationCompleted(object arg) {
            // With no subscriber the integer string the server returned, or any error, is
            // discarded.
            if ((this.mc_issue_note_addCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_note_addCompleted(this, new mc_issue_note_addCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Only the note's own id is sent, with no issue id, so the server must locate the note
        /// from issue_note_id alone. The boolean is the server's reply, not a client-side check.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_note_delete", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_issue_note_delete(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_note_id) {
            // Three values go in this order: username, password, then issue_note_id.
            object[] results = this.Invoke("mc_issue_note_delete", new object[] {
                        username,
                        password,
                        issue_note_id});
            // A true or false comes straight from the service; the proxy adds no meaning to it.
            return ((bool)(results[0]));
        }
        
        public void mc_issue_note_deleteAsync(string username, string password, string issue_note_id) {
            // Forwards a null userState to the full overload.
            this.mc_issue_note_deleteAsync(username, password, issue_note_id, null);
        }
        
        public void mc_issue_note_deleteAsync(string username, string password, string issue_note_id, object userState) {
            // Reuses the cached delegate after the first delete-note call on this proxy.
            if ((this.mc_issue_note_deleteOperationCompleted == null)) {
                this.mc_issue_note_deleteOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_note_deleteOperationCompleted);
            }
            this.InvokeAsync("mc_issue_note_delete", new object[] {
                        username,
                        password,
                        issue_note_id}, this.mc_issue_note_deleteOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raised on the thread captured by InvokeAsync, so UI handlers can update controls
        /// directly.
        /// </summary>
        private void Onmc_issue_note_deleteOperationCompleted(object arg) {
            if ((this.mc_issue_note_deleteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_note_deleteCompleted(this, new mc_issue_note_deleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Apart from the credentials, the only input is the IssueNoteData itself. Anything that
        /// identifies which note to change has to travel inside that object.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_note_update", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_issue_note_update(string username, string password, IssueNoteData note) {
            // The note is the third and last positional argument; if a parameter is added to the
            // signature, the array must grow to match.
            object[] results = this.Invoke("mc_issue_note_update", new object[] {
                        username,
                        password,
                        note});
            return ((bool)(results[0]));
        }
        
        public void mc_issue_note_updateAsync(string username, string password, IssueNoteData note) {
            // Forwards a null userState to the full overload.
            this.mc_issue_note_updateAsync(username, password, note, null);
        }
        
        public void mc_issue_note_updateAsync(string username, string password, IssueNoteData note, object userState) {
            // The delegate is created on the first update call and kept for later ones.
            if ((this.mc_issue_note_updateOperationCompleted == null)) {
                this.mc_issue_note_updateOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_note_updateOperationCompleted);
            }
            this.InvokeAsync("mc_issue_note_update", new object[] {
                        username,
                        password,
                        note}, this.mc_issue_note_updateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the raw completion into mc_issue_note_updateCompletedEventArgs for subscribers.
        /// </summary>
        private void Onmc_issue_note_updateOperationCompleted(object arg) {
            if ((this.mc_issue_note_updateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_note_updateCompleted(this, new mc_issue_note_updateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Takes the issue id as an xsd:integer string plus a RelationshipData object. The
        /// integer-typed result comes back as a string, like the other add operations.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_relationship_add", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_issue_relationship_add(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_id, RelationshipData relationship) {
            // The relationship object follows issue_id in the array, matching the signature's
            // order.
            object[] results = this.Invoke("mc_issue_relationship_add", new object[] {
                        username,
                        password,
                        issue_id,
                        relationship});
            return ((string)(results[0]));
        }
        
        public void mc_issue_relationship_addAsync(string username, string password, string issue_id, RelationshipData relationship) {
            // Forwards a null userState to the full overload.
            this.mc_issue_relationship_addAsync(username, password, issue_id, relationship, null);
        }
        
        public void mc_issue_relationship_addAsync(string username, string password, string issue_id, RelationshipData relationship, object userState) {
            // Builds the relationship-add callback once per proxy instance.
            if ((this.mc_issue_relationship_addOperationCompleted == null)) {
                this.mc_issue_relationship_addOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_relationship_addOperationCompleted);
            }
            this.InvokeAsync("mc_issue_relationship_add", new object[] {
                        username,
                        password,
                        issue_id,
                        relationship}, this.mc_issue_relationship_addOperationCompleted, userState);
        }
        
        /// <summary>
        /// Fires mc_issue_relationship_addCompleted only when it has subscribers.
        /// </summary>
        private void Onmc_issue_relationship_addOperationCompleted(object arg) {
            if ((this.mc_issue_relationship_addCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_relationship_addCompleted(this, new mc_issue_relationship_addCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Both ids are strings, so swapping issue_id and relationship_id compiles without error
        /// and sends the wrong values. Keep issue_id first.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_relationship_delete", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_issue_relationship_delete(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_id, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string relationship_id) {
            // The positional order here, with issue_id third and relationship_id fourth, must
            // match the parameter list exactly.
            object[] results = this.Invoke("mc_issue_relationship_delete", new object[] {
                        username,
                        password,
                        issue_id,
                        relationship_id});
            return ((bool)(results[0]));
        }
        
        public void mc_issue_relationship_deleteAsync(string username, string password, string issue_id, string relationship_id) {
            // Forwards a null userState to the full overload.
            this.mc_issue_relationship_deleteAsync(username, password, issue_id, relationship_id, null);
        }
        
        public void mc_issue_relationship_deleteAsync(string username, string password, string issue_id, string relationship_id, object userState) {
            // Builds the relationship-delete callback once per proxy instance.
            if ((this.mc_issue_relationship_deleteOperationCompleted == null)) {
                this.mc_issue_relationship_deleteOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_relationship_deleteOperationCompleted);
            }
            this.InvokeAsync("mc_issue_relationship_delete", new object[] {
                        username,
                        password,
                        issue_id,
                        relationship_id}, this.mc_issue_relationship_deleteOperationCompleted, userState);
        }
        
        /// <summary>
        /// Copies all four completion fields into the typed args for
        /// mc_issue_relationship_deleteCompleted.
        /// </summary>
        private void Onmc_issue_relationship_deleteOperationCompleted(object arg) {
            if ((this.mc_issue_relationship_deleteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_relationship_deleteCompleted(this, new mc_issue_relationship_deleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// content is marked base64Binary, so the serializer base64-encodes the whole array into
        /// the request. The encoding adds about a third: 3,000 bytes become 4,000 characters. name
        /// and file_type are sent as plain strings with no client-side check.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_attachment_add", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_issue_attachment_add(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_id, string name, string file_type, [System.Xml.Serialization.SoapElementAttribute(DataType="base64Binary")] byte[] content) {
            // The whole file content is held in memory and placed in the request body, so very
            // large attachments cost memory in both the byte array and its encoded form.
            object[] results = this.Invoke("mc_issue_attachment_add", new object[] {
                        username,
                        password,
                        issue_id,
                        name,
                        file_type,
                        content});
            // The integer-typed return value comes back as a string.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Forwards a null userState. Overlapping uploads then all report a null UserState, which
        /// leaves no way to match a completion to its file.
        /// </summary>
        public void mc_issue_attachment_addAsync(string username, string password, string issue_id, string name, string file_type, byte[] content) {
            this.mc_issue_attachment_addAsync(username, password, issue_id, name, file_type, content, null);
        }
        
        /// <summary>
        /// The content array is read when the request is serialized, so do not overwrite the buffer
        /// until the completion event fires.
        /// </summary>
        public void mc_issue_attachment_addAsync(string username, string password, string issue_id, string name, string file_type, byte[] content, object userState) {
            if ((this.mc_issue_attachment_addOperationCompleted == null)) {
                this.mc_issue_attachment_addOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_attachment_addOperationCompleted);
            }
            this.InvokeAsync("mc_issue_attachment_add", new object[] {
                        username,
                        password,
                        issue_id,
                        name,
                        file_type,
                        content}, this.mc_issue_attachment_addOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the upload outcome into mc_issue_attachment_addCompletedEventArgs.
        /// </summary>
        private void Onmc_issue_attachment_addOperationCompleted(object arg) {
            if ((this.mc_issue_attachment_addCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_attachment_addCompleted(this, new mc_issue_attachment_addCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The attachment is named only by its own id; no issue id is sent.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_attachment_delete", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_issue_attachment_delete(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_attachment_id) {
            // Three values in order: credentials, then issue_attachment_id.
            object[] results = this.Invoke("mc_issue_attachment_delete", new object[] {
                        username,
                        password,
                        issue_attachment_id});
            return ((bool)(results[0]));
        }
        
        public void mc_issue_attachment_deleteAsync(string username, string password, string issue_attachment_id) {
            // Forwards a null userState to the full overload.
            this.mc_issue_attachment_deleteAsync(username, password, issue_attachment_id, null);
        }
        
        public void mc_issue_attachment_deleteAsync(string username, string password, string issue_attachment_id, object userState) {
            // The delete-attachment delegate is cached after first use.
            if ((this.mc_issue_attachment_deleteOperationCompleted == null)) {
                this.mc_issue_attachment_deleteOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_attachment_deleteOperationCompleted);
            }
            this.InvokeAsync("mc_issue_attachment_delete", new object[] {
                        username,
                        password,
                        issue_attachment_id}, this.mc_issue_attachment_deleteOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises mc_issue_attachment_deleteCompleted only if someone is subscribed.
        /// </summary>
        private void Onmc_issue_attachment_deleteOperationCompleted(object arg) {
            if ((this.mc_issue_attachment_deleteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_attachment_deleteCompleted(this, new mc_issue_attachment_deleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The return element is base64Binary, so the serializer decodes it into a byte array. The
        /// whole attachment is held in memory at once, with no streaming.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_attachment_get", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="base64Binary")]
        public byte[] mc_issue_attachment_get(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string issue_attachment_id) {
            // The only inputs are the credentials and the attachment id.
            object[] results = this.Invoke("mc_issue_attachment_get", new object[] {
                        username,
                        password,
                        issue_attachment_id});
            // The decoded bytes are returned as they are; the proxy attaches no file name or type
            // to them.
            return ((byte[])(results[0]));
        }
        
        public void mc_issue_attachment_getAsync(string username, string password, string issue_attachment_id) {
            // Forwards a null userState to the full overload.
            this.mc_issue_attachment_getAsync(username, password, issue_attachment_id, null);
        }
        
        public void mc_issue_attachment_getAsync(string username, string password, string issue_attachment_id, object userState) {
            // The download callback is created once per proxy and reused.
            if ((this.mc_issue_attachment_getOperationCompleted == null)) {
                this.mc_issue_attachment_getOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_attachment_getOperationCompleted);
            }
            this.InvokeAsync("mc_issue_attachment_get", new object[] {
                        username,
                        password,
                        issue_attachment_id}, this.mc_issue_attachment_getOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers the downloaded bytes, or the error, through mc_issue_attachment_getCompleted.
        /// </summary>
        private void Onmc_issue_attachment_getOperationCompleted(object arg) {
            if ((this.mc_issue_attachment_getCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_attachment_getCompleted(this, new mc_issue_attachment_getCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// A ProjectData object goes in, and an xsd:integer comes back as a string. The same
        /// overflow caution applies when converting that string.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_add", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_project_add(string username, string password, ProjectData project) {
            // The project object is serialized when Invoke runs, so later changes to it are not
            // sent.
            object[] results = this.Invoke("mc_project_add", new object[] {
                        username,
                        password,
                        project});
            return ((string)(results[0]));
        }
        
        public void mc_project_addAsync(string username, string password, ProjectData project) {
            // Forwards a null userState to the full overload.
            this.mc_project_addAsync(username, password, project, null);
        }
        
        public void mc_project_addAsync(string username, string password, ProjectData project, object userState) {
            // Builds the project-add callback once per proxy instance.
            if ((this.mc_project_addOperationCompleted == null)) {
                this.mc_project_addOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_addOperationCompleted);
            }
            this.InvokeAsync("mc_project_add", new object[] {
                        username,
                        password,
                        project}, this.mc_project_addOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the project-add completion into the typed event args.
        /// </summary>
        private void Onmc_project_addOperationCompleted(object arg) {
            if ((this.mc_project_addCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_project_addCompleted(this, new mc_project_addCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Deletes by project_id only, passed as an xsd:integer string. The boolean reply is the
        /// server's own.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_delete", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_project_delete(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id) {
            // Credentials first, then project_id, in the signature's order.
            object[] results = this.Invoke("mc_project_delete", new object[] {
                        username,
                        password,
                        project_id});
            return ((bool)(results[0]));
        }
        
        public void mc_project_deleteAsync(string username, string password, string project_id) {
            // Forwards a null userState to the full overload.
            this.mc_project_deleteAsync(username, password, project_id, null);
        }
        
        public void mc_project_deleteAsync(string username, string password, string project_id, object userState) {
            // The project-delete delegate is created on first use and then reused.
            if ((this.mc_project_deleteOperationCompleted == null)) {
                this.mc_project_deleteOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_deleteOperationCompleted);
            }
            this.InvokeAsync("mc_project_delete", new object[] {
                        username,
                        password,
                        project_id}, this.mc_project_deleteOperationCompleted, userState);
        }
        
        /// <summary>
        /// Fires mc_project_deleteCompleted with the boolean result, the error or the cancellation
        /// flag.
        /// </summary>
        private void Onmc_project_deleteOperationCompleted(object arg) {
            if ((this.mc_project_deleteCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_project_deleteCompleted(this, new mc_project_deleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends both an explicit project_id and a ProjectData object, and they go out as separate
        /// values in that order. Nothing on the client checks that they describe the same project.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_update", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public bool mc_project_update(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id, ProjectData project) {
            // project_id comes before project in the array, matching the parameter list.
            object[] results = this.Invoke("mc_project_update", new object[] {
                        username,
                        password,
                        project_id,
                        project});
            return ((bool)(results[0]));
        }
        
        public void mc_project_updateAsync(string username, string password, string project_id, ProjectData project) {
            // Forwards a null userState to the full overload.
            this.mc_project_updateAsync(username, password, project_id, project, null);
        }
        
        public void mc_project_updateAsync(string username, string password, string project_id, ProjectData project, object userState) {
            // The project-update delegate is created lazily and shared by later calls.
            if ((this.mc_project_updateOperationCompleted == null)) {
                this.mc_project_updateOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_updateOperationCompleted);
            }
            this.InvokeAsync("mc_project_update", new object[] {
                        username,
                        password,
                        project_id,
                        project}, this.mc_project_updateOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the project-update completion for mc_project_updateCompleted subscribers.
        /// </summary>
        private void Onmc_project_updateOperationCompleted(object arg) {
            if ((this.mc_project_updateCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_project_updateCompleted(this, new mc_project_updateCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Sends a plain string name and returns the id as an xsd:integer string. The name is
        /// passed as given, with no trimming or case change.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_id_from_name", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return", DataType="integer")]
        public string mc_project_get_id_from_name(string username, string password, string project_name) {
            // project_name is the only value after the credentials.
            object[] results = this.Invoke("mc_project_get_id_from_name", new object[] {
                        username,
                        password,
                        project_name});
            return ((string)(results[0]));
        }
        
        public void mc_project_get_id_from_nameAsync(string username, string password, string project_name) {
            // Forwards a null userState to the full overload.
            this.mc_project_get_id_from_nameAsync(username, password, project_name, null);
        }
        
        public void mc_project_get_id_from_nameAsync(string username, string password, string project_name, object userState) {
            // The name-lookup callback is built once per proxy.
            if ((this.mc_project_get_id_from_nameOperationCompleted == null)) {
                this.mc_project_get_id_from_nameOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_id_from_nameOperationCompleted);
            }
            this.InvokeAsync("mc_project_get_id_from_name", new object[] {
                        username,
                        password,
                        project_name}, this.mc_project_get_id_from_nameOperationCompleted, userState);
        }
        
        /// <summary>
        /// Delivers the looked-up id string through mc_project_get_id_from_nameCompleted.
        /// </summary>
        private void Onmc_project_get_id_from_nameOperationCompleted(object arg) {
            if ((this.mc_project_get_id_from_nameCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_project_get_id_from_nameCompleted(this, new mc_project_get_id_from_nameCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// project_id, page_number and per_page are all xsd:integer strings, for example "3", "1"
        /// and "50". The proxy forwards them without any range check, so the server's reply governs
        /// empty pages or zero values.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_issues", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public IssueData[] mc_project_get_issues(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string page_number, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string per_page) {
            // The order project_id, page_number, per_page matters. All three are strings, so a
            // swap compiles without error.
            object[] results = this.Invoke("mc_project_get_issues", new object[] {
                        username,
                        password,
                        project_id,
                        page_number,
                        per_page});
            // The array comes back as the serializer built it from the response.
            return ((IssueData[])(results[0]));
        }
        
        public void mc_project_get_issuesAsync(string username, string password, string project_id, string page_number, string per_page) {
            // Forwards a null userState to the full overload.
            this.mc_project_get_issuesAsync(username, password, project_id, page_number, per_page, null);
        }
        
        public void mc_project_get_issuesAsync(string username, string password, string project_id, string page_number, string per_page, object userState) {
            // Builds the issue-list callback once per proxy instance.
            if ((this.mc_project_get_issuesOperationCompleted == null)) {
                this.mc_project_get_issuesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_issuesOperationCompleted);
            }
            this.InvokeAsync("mc_project_get_issues", new object[] {
                        username,
                        password,
                        project_id,
                        page_number,
                        per_page}, this.mc_project_get_issuesOperationCompleted, userState);
        }
        
        /// <summary>
        /// Hands the IssueData array, or the error, to mc_project_get_issuesCompleted.
        /// </summary>
        private void Onmc_project_get_issuesOperationCompleted(object arg) {
            if ((this.mc_project_get_issuesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_project_get_issuesCompleted(this, new mc_project_get_issuesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The action string is split into two literals that the compiler joins into one constant.
        /// The parameters are the same as mc_project_get_issues, but the result is IssueHeaderData
        /// instead of full IssueData.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_issue_heade" +
            "rs", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public IssueHeaderData[] mc_project_get_issue_headers(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string page_number, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string per_page) {
            // Uses the same positional order as the full-issue listing: project_id, page_number,
            // per_page.
            object[] results = this.Invoke("mc_project_get_issue_headers", new object[] {
                        username,
                        password,
                        project_id,
                        page_number,
                        per_page});
            // The result is cast to IssueHeaderData[]; a different element type in the response
            // would throw InvalidCastException here.
            return ((IssueHeaderData[])(results[0]));
        }
        
        public void mc_project_get_issue_headersAsync(string username, string password, string project_id, string page_number, string per_page) {
            // Forwards a null userState to the full overload.
            this.mc_project_get_issue_headersAsync(username, password, project_id, page_number, per_page, null);
        }
        
        public void mc_project_get_issue_headersAsync(string username, string password, string project_id, string page_number, string per_page, object userState) {
            // The header-list delegate is cached after the first call.
            if ((this.mc_project_get_issue_headersOperationCompleted == null)) {
                this.mc_project_get_issue_headersOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_issue_headersOperationCompleted);
            }
            this.InvokeAsync("mc_project_get_issue_headers", new object[] {
                        username,
                        password,
                        project_id,
                        page_number,
                        per_page}, this.mc_project_get_issue_headersOperationCompleted, userState);
        }
        
        /// <summary>
        /// Wraps the header listing for mc_project_get_issue_headersCompleted subscribers.
        /// </summary>
        private void Onmc_project_get_issue_headersOperationCompleted(object arg) {
            if ((this.mc_project_get_issue_headersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_project_get_issue_headersCompleted(this, new mc_project_get_issue_headersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// Both project_id and access travel as xsd:integer strings. The proxy passes access
        /// through without interpreting it.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_users", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public AccountData[] mc_project_get_users(string username, string password, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string project_id, [System.Xml.Serialization.SoapElementAttribute(DataType="integer")] string access) {
            // project_id comes before access, and both are strings, so keep the order exact.
            object[] results = this.Invoke("mc_project_get_users", new object[] {
                        username,
                        password,
                        project_id,
                        access});
            // The result is cast to an AccountData array; a differently typed response element
            // would throw InvalidCastException.
            return ((AccountData[])(results[0]));
        }
        
        public void mc_project_get_usersAsync(string username, string password, string project_id, string access) {
            // Forwards a null userState to the full overload.
            this.mc_project_get_usersAsync(username, password, project_id, access, null);
        }
        
        public void mc_project_get_usersAsync(string username, string password, string project_id, string access, object userState) {
            // The user-list callback is created once per proxy instance.
            if ((this.mc_project_get_usersOperationCompleted == null)) {
                this.mc_project_get_usersOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_usersOperationCompleted);
            }
            this.InvokeAsync("mc_project_get_users", new object[] {
                        username,
                        password,
                        project_id,
                        access}, this.mc_project_get_usersOperationCompleted, userState);
        }
        
        /// <summary>
        /// Raises mc_project_get_usersCompleted with the account array, the error or the
        /// cancellation flag.
        /// </summary>
        private void Onmc_project_get_usersOperationCompleted(object arg) {
            if ((this.mc_project_get_usersCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_project_get_usersCompleted(this, new mc_project_get_usersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
