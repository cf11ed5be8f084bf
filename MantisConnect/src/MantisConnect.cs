using System.Xml.Serialization;

namespace MantisConnect {

    /// <remarks/>
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ProjectAttachmentData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(CustomFieldValueForIssueData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(AttachmentData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(IssueHeaderData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(ProfileData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(FilterData))]
    [System.Xml.Serialization.SoapIncludeAttribute(typeof(CustomFieldDefinitionData))]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="MantisConnectBinding", Namespace="http://futureware.biz/mantisconnect")]
    public partial class MantisConnect : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback mc_versionOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_loginOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_statusOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_prioritiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_severitiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_reproducibilitiesOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_projectionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_etasOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_resolutionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_access_levelsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_project_statusOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_project_view_statesOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_view_statesOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_custom_field_typesOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_enum_getOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_existsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_getOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_get_biggest_idOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_get_id_from_summaryOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_addOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_updateOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_set_tagsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_deleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_note_addOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_note_deleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_note_updateOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_relationship_addOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_relationship_deleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_attachment_addOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_attachment_deleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_attachment_getOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_addOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_deleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_updateOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_id_from_nameOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_issuesOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_issue_headersOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_usersOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_projects_get_user_accessibleOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_categoriesOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_add_categoryOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_delete_categoryOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_rename_category_by_nameOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_versionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_version_addOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_version_updateOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_version_deleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_released_versionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_unreleased_versionsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_attachmentsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_custom_fieldsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_attachment_getOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_attachment_addOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_attachment_deleteOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_project_get_all_subprojectsOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_filter_getOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_filter_get_issuesOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_filter_get_issue_headersOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_config_get_stringOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_issue_checkinOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_user_pref_get_prefOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_user_profiles_get_allOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_tag_get_allOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_tag_addOperationCompleted;
        
        private System.Threading.SendOrPostCallback mc_tag_deleteOperationCompleted;

        /// <remarks/>
        public MantisConnect() {
            this.Url = "http://www.mantisbt.org/bugs/api/soap/mantisconnect.php";
        }

        /// <remarks/>
        public event mc_versionCompletedEventHandler mc_versionCompleted;
        
        /// <remarks/>
        public event mc_loginCompletedEventHandler mc_loginCompleted;
        
        /// <remarks/>
        public event mc_enum_statusCompletedEventHandler mc_enum_statusCompleted;
        
        /// <remarks/>
        public event mc_enum_prioritiesCompletedEventHandler mc_enum_prioritiesCompleted;
        
        /// <remarks/>
        public event mc_enum_severitiesCompletedEventHandler mc_enum_severitiesCompleted;
        
        /// <remarks/>
        public event mc_enum_reproducibilitiesCompletedEventHandler mc_enum_reproducibilitiesCompleted;
        
        /// <remarks/>
        public event mc_enum_projectionsCompletedEventHandler mc_enum_projectionsCompleted;
        
        /// <remarks/>
        public event mc_enum_etasCompletedEventHandler mc_enum_etasCompleted;
        
        /// <remarks/>
        public event mc_enum_resolutionsCompletedEventHandler mc_enum_resolutionsCompleted;
        
        /// <remarks/>
        public event mc_enum_access_levelsCompletedEventHandler mc_enum_access_levelsCompleted;
        
        /// <remarks/>
        public event mc_enum_project_statusCompletedEventHandler mc_enum_project_statusCompleted;
        
        /// <remarks/>
        public event mc_enum_project_view_statesCompletedEventHandler mc_enum_project_view_statesCompleted;
        
        /// <remarks/>
        public event mc_enum_view_statesCompletedEventHandler mc_enum_view_statesCompleted;
        
        /// <remarks/>
        public event mc_enum_custom_field_typesCompletedEventHandler mc_enum_custom_field_typesCompleted;
        
        /// <remarks/>
        public event mc_enum_getCompletedEventHandler mc_enum_getCompleted;
        
        /// <remarks/>
        public event mc_issue_existsCompletedEventHandler mc_issue_existsCompleted;
        
        /// <remarks/>
        public event mc_issue_getCompletedEventHandler mc_issue_getCompleted;
        
        /// <remarks/>
        public event mc_issue_get_biggest_idCompletedEventHandler mc_issue_get_biggest_idCompleted;
    }
}
