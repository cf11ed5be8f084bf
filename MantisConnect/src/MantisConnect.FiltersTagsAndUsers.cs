namespace MantisConnect {
    using System.Xml.Serialization;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System;
    using System.ComponentModel;
    
    
    public partial class MantisConnect : System.Web.Services.Protocols.SoapHttpClientProtocol {

        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_project_get_all_" +
            "subprojects", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public string[] mc_project_get_all_subprojects(string username, string password, [SoapElementAttribute(DataType="integer")] string project_id) {
            object[] results = this.Invoke("mc_project_get_all_subprojects", new object[] {
                        username,
                        password,
                        project_id});
            return ((string[])(results[0]));
        }

        /// <remarks/>
        public void mc_project_get_all_subprojectsAsync(string username, string password, string project_id) {
            this.mc_project_get_all_subprojectsAsync(username, password, project_id, null);
        }
        
        /// <remarks/>
        public void mc_project_get_all_subprojectsAsync(string username, string password, string project_id, object userState) {
            if ((this.mc_project_get_all_subprojectsOperationCompleted == null)) {
                this.mc_project_get_all_subprojectsOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_project_get_all_subprojectsOperationCompleted);
            }
            this.InvokeAsync("mc_project_get_all_subprojects", new object[] {
                        username,
                        password,
                        project_id}, this.mc_project_get_all_subprojectsOperationCompleted, userState);
        }
        
        private void Onmc_project_get_all_subprojectsOperationCompleted(object arg) {
            if ((this.mc_project_get_all_subprojectsCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_project_get_all_subprojectsCompletedHandler(this, new mc_project_get_all_subprojectsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_filter_get", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public FilterData[] mc_filter_get(string username, string password, [SoapElementAttribute(DataType="integer")] string project_id) {
            object[] results = this.Invoke("mc_filter_get", new object[] {
                        username,
                        password,
                        project_id});
            return ((FilterData[])(results[0]));
        }
        
        /// <remarks/>
        public void mc_filter_getAsync(string username, string password, string project_id) {
            this.mc_filter_getAsync(username, password, project_id, null);
        }
        
        /// <remarks/>
        public void mc_filter_getAsync(string username, string password, string project_id, object userState) {
            if ((this.mc_filter_getOperationCompleted == null)) {
                this.mc_filter_getOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_filter_getOperationCompleted);
            }
            this.InvokeAsync("mc_filter_get", new object[] {
                        username,
                        password,
                        project_id}, this.mc_filter_getOperationCompleted, userState);
        }
        
        private void Onmc_filter_getOperationCompleted(object arg) {
            if ((this.mc_filter_getCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_filter_getCompletedHandler(this, new mc_filter_getCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_filter_get_issue" +
            "s", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public IssueData[] mc_filter_get_issues(string username, string password, [SoapElementAttribute(DataType="integer")] string project_id, [SoapElementAttribute(DataType="integer")] string filter_id, [SoapElementAttribute(DataType="integer")] string page_number, [SoapElementAttribute(DataType="integer")] string per_page) {
            object[] results = this.Invoke("mc_filter_get_issues", new object[] {
                        username,
                        password,
                        project_id,
                        filter_id,
                        page_number,
                        per_page});
            return ((IssueData[])(results[0]));
        }
        
        /// <remarks/>
        public void mc_filter_get_issuesAsync(string username, string password, string project_id, string filter_id, string page_number, string per_page) {
            this.mc_filter_get_issuesAsync(username, password, project_id, filter_id, page_number, per_page, null);
        }
        
        /// <remarks/>
        public void mc_filter_get_issuesAsync(string username, string password, string project_id, string filter_id, string page_number, string per_page, object userState) {
            if ((this.mc_filter_get_issuesOperationCompleted == null)) {
                this.mc_filter_get_issuesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_filter_get_issuesOperationCompleted);
            }
            this.InvokeAsync("mc_filter_get_issues", new object[] {
                        username,
                        password,
                        project_id,
                        filter_id,
                        page_number,
                        per_page}, this.mc_filter_get_issuesOperationCompleted, userState);
        }
        
        private void Onmc_filter_get_issuesOperationCompleted(object arg) {
            if ((this.mc_filter_get_issuesCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_filter_get_issuesCompletedHandler(this, new mc_filter_get_issuesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_filter_get_issue" +
            "_headers", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public IssueHeaderData[] mc_filter_get_issue_headers(string username, string password, [SoapElementAttribute(DataType="integer")] string project_id, [SoapElementAttribute(DataType="integer")] string filter_id, [SoapElementAttribute(DataType="integer")] string page_number, [SoapElementAttribute(DataType="integer")] string per_page) {
            object[] results = this.Invoke("mc_filter_get_issue_headers", new object[] {
                        username,
                        password,
                        project_id,
                        filter_id,
                        page_number,
                        per_page});
            return ((IssueHeaderData[])(results[0]));
        }
        
        /// <remarks/>
        public void mc_filter_get_issue_headersAsync(string username, string password, string project_id, string filter_id, string page_number, string per_page) {
            this.mc_filter_get_issue_headersAsync(username, password, project_id, filter_id, page_number, per_page, null);
        }
        
        /// <remarks/>
        public void mc_filter_get_issue_headersAsync(string username, string password, string project_id, string filter_id, string page_number, string per_page, object userState) {
            if ((this.mc_filter_get_issue_headersOperationCompleted == null)) {
                this.mc_filter_get_issue_headersOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_filter_get_issue_headersOperationCompleted);
            }
            this.InvokeAsync("mc_filter_get_issue_headers", new object[] {
                        username,
                        password,
                        project_id,
                        filter_id,
                        page_number,
                        per_page}, this.mc_filter_get_issue_headersOperationCompleted, userState);
        }
        
        private void Onmc_filter_get_issue_headersOperationCompleted(object arg) {
            if ((this.mc_filter_get_issue_headersCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_filter_get_issue_headersCompletedHandler(this, new mc_filter_get_issue_headersCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_config_get_strin" +
            "g", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public string mc_config_get_string(string username, string password, string config_var) {
            object[] results = this.Invoke("mc_config_get_string", new object[] {
                        username,
                        password,
                        config_var});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void mc_config_get_stringAsync(string username, string password, string config_var) {
            this.mc_config_get_stringAsync(username, password, config_var, null);
        }
        
        /// <remarks/>
        public void mc_config_get_stringAsync(string username, string password, string config_var, object userState) {
            if ((this.mc_config_get_stringOperationCompleted == null)) {
                this.mc_config_get_stringOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_config_get_stringOperationCompleted);
            }
            this.InvokeAsync("mc_config_get_string", new object[] {
                        username,
                        password,
                        config_var}, this.mc_config_get_stringOperationCompleted, userState);
        }
        
        private void Onmc_config_get_stringOperationCompleted(object arg) {
            if ((this.mc_config_get_stringCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_config_get_stringCompletedHandler(this, new mc_config_get_stringCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_issue_checkin", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public bool mc_issue_checkin(string username, string password, [SoapElementAttribute(DataType="integer")] string issue_id, string comment, bool @fixed) {
            object[] results = this.Invoke("mc_issue_checkin", new object[] {
                        username,
                        password,
                        issue_id,
                        comment,
                        @fixed});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void mc_issue_checkinAsync(string username, string password, string issue_id, string comment, bool @fixed) {
            this.mc_issue_checkinAsync(username, password, issue_id, comment, @fixed, null);
        }
        
        /// <remarks/>
        public void mc_issue_checkinAsync(string username, string password, string issue_id, string comment, bool @fixed, object userState) {
            if ((this.mc_issue_checkinOperationCompleted == null)) {
                this.mc_issue_checkinOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_issue_checkinOperationCompleted);
            }
            this.InvokeAsync("mc_issue_checkin", new object[] {
                        username,
                        password,
                        issue_id,
                        comment,
                        @fixed}, this.mc_issue_checkinOperationCompleted, userState);
        }
        
        private void Onmc_issue_checkinOperationCompleted(object arg) {
            if ((this.mc_issue_checkinCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_issue_checkinCompletedHandler(this, new mc_issue_checkinCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_user_pref_get_pr" +
            "ef", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public string mc_user_pref_get_pref(string username, string password, [SoapElementAttribute(DataType="integer")] string project_id, string pref_name) {
            object[] results = this.Invoke("mc_user_pref_get_pref", new object[] {
                        username,
                        password,
                        project_id,
                        pref_name});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void mc_user_pref_get_prefAsync(string username, string password, string project_id, string pref_name) {
            this.mc_user_pref_get_prefAsync(username, password, project_id, pref_name, null);
        }
        
        /// <remarks/>
        public void mc_user_pref_get_prefAsync(string username, string password, string project_id, string pref_name, object userState) {
            if ((this.mc_user_pref_get_prefOperationCompleted == null)) {
                this.mc_user_pref_get_prefOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_user_pref_get_prefOperationCompleted);
            }
            this.InvokeAsync("mc_user_pref_get_pref", new object[] {
                        username,
                        password,
                        project_id,
                        pref_name}, this.mc_user_pref_get_prefOperationCompleted, userState);
        }
        
        private void Onmc_user_pref_get_prefOperationCompleted(object arg) {
            if ((this.mc_user_pref_get_prefCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_user_pref_get_prefCompletedHandler(this, new mc_user_pref_get_prefCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_user_profiles_get" +
            "_all", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public ProfileDataSearchResult mc_user_profiles_get_all(string username, string password, [SoapElementAttribute(DataType="integer")] string page_number, [SoapElementAttribute(DataType="integer")] string per_page) {
            object[] results = this.Invoke("mc_user_profiles_get_all", new object[] {
                        username,
                        password,
                        page_number,
                        per_page});
            return ((ProfileDataSearchResult)(results[0]));
        }
        
        /// <remarks/>
        public void mc_user_profiles_get_allAsync(string username, string password, string page_number, string per_page) {
            this.mc_user_profiles_get_allAsync(username, password, page_number, per_page, null);
        }
        
        /// <remarks/>
        public void mc_user_profiles_get_allAsync(string username, string password, string page_number, string per_page, object userState) {
            if ((this.mc_user_profiles_get_allOperationCompleted == null)) {
                this.mc_user_profiles_get_allOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_user_profiles_get_allOperationCompleted);
            }
            this.InvokeAsync("mc_user_profiles_get_all", new object[] {
                        username,
                        password,
                        page_number,
                        per_page}, this.mc_user_profiles_get_allOperationCompleted, userState);
        }
        
        private void Onmc_user_profiles_get_allOperationCompleted(object arg) {
            if ((this.mc_user_profiles_get_allCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_user_profiles_get_allCompletedHandler(this, new mc_user_profiles_get_allCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_tag_get_all", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public TagDataSearchResult mc_tag_get_all(string username, string password, [SoapElementAttribute(DataType="integer")] string page_number, [SoapElementAttribute(DataType="integer")] string per_page) {
            object[] results = this.Invoke("mc_tag_get_all", new object[] {
                        username,
                        password,
                        page_number,
                        per_page});
            return ((TagDataSearchResult)(results[0]));
        }
        
        /// <remarks/>
        public void mc_tag_get_allAsync(string username, string password, string page_number, string per_page) {
            this.mc_tag_get_allAsync(username, password, page_number, per_page, null);
        }
        
        /// <remarks/>
        public void mc_tag_get_allAsync(string username, string password, string page_number, string per_page, object userState) {
            if ((this.mc_tag_get_allOperationCompleted == null)) {
                this.mc_tag_get_allOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_tag_get_allOperationCompleted);
            }
            this.InvokeAsync("mc_tag_get_all", new object[] {
                        username,
                        password,
                        page_number,
                        per_page}, this.mc_tag_get_allOperationCompleted, userState);
        }
        
        private void Onmc_tag_get_allOperationCompleted(object arg) {
            if ((this.mc_tag_get_allCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_tag_get_allCompletedHandler(this, new mc_tag_get_allCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_tag_add", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return", DataType="integer")]
        public string mc_tag_add(string username, string password, TagData tag) {
            object[] results = this.Invoke("mc_tag_add", new object[] {
                        username,
                        password,
                        tag});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void mc_tag_addAsync(string username, string password, TagData tag) {
            this.mc_tag_addAsync(username, password, tag, null);
        }
        
        /// <remarks/>
        public void mc_tag_addAsync(string username, string password, TagData tag, object userState) {
            if ((this.mc_tag_addOperationCompleted == null)) {
                this.mc_tag_addOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_tag_addOperationCompleted);
            }
            this.InvokeAsync("mc_tag_add", new object[] {
                        username,
                        password,
                        tag}, this.mc_tag_addOperationCompleted, userState);
        }
        
        private void Onmc_tag_addOperationCompleted(object arg) {
            if ((this.mc_tag_addCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_tag_addCompletedHandler(this, new mc_tag_addCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_tag_delete", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: SoapElementAttribute("return")]
        public bool mc_tag_delete(string username, string password, [SoapElementAttribute(DataType="integer")] string tag_id) {
            object[] results = this.Invoke("mc_tag_delete", new object[] {
                        username,
                        password,
                        tag_id});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void mc_tag_deleteAsync(string username, string password, string tag_id) {
            this.mc_tag_deleteAsync(username, password, tag_id, null);
        }
        
        /// <remarks/>
        public void mc_tag_deleteAsync(string username, string password, string tag_id, object userState) {
            if ((this.mc_tag_deleteOperationCompleted == null)) {
                this.mc_tag_deleteOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_tag_deleteOperationCompleted);
            }
            this.InvokeAsync("mc_tag_delete", new object[] {
                        username,
                        password,
                        tag_id}, this.mc_tag_deleteOperationCompleted, userState);
        }
        
        private void Onmc_tag_deleteOperationCompleted(object arg) {
            if ((this.mc_tag_deleteCompletedHandler != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.mc_tag_deleteCompletedHandler(this, new mc_tag_deleteCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class ObjectRef {
        
        private string idField;
        
        private string nameField;
        
        /// <remarks/>
        [SoapElementAttribute(DataType="integer")]
        public string id {
            get {
                return this.idField;
            }
            set {
                this.idField = value;
            }
        }
        
        /// <remarks/>
        public string name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class ProfileDataSearchResult {
        
        private ProfileData[] resultsField;
        
        private string total_resultsField;
        
        /// <remarks/>
        public ProfileData[] results {
            get {
                return this.resultsField;
            }
            set {
                this.resultsField = value;
            }
        }
        
        /// <remarks/>
        [SoapElementAttribute(DataType="integer")]
        public string total_results {
            get {
                return this.total_resultsField;
            }
            set {
                this.total_resultsField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class TagDataSearchResult {
        
        private TagData[] resultsField;
        
        private string total_resultsField;
        
        /// <remarks/>
        public TagData[] results {
            get {
                return this.resultsField;
            }
            set {
                this.resultsField = value;
            }
        }
        
        /// <remarks/>
        [SoapElementAttribute(DataType="integer")]
        public string total_results {
            get {
                return this.total_resultsField;
            }
            set {
                this.total_resultsField = value;
            }
        }
    }
}
