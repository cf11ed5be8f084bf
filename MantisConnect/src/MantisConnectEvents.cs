namespace MantisConnect {
    using System;
    using System.ComponentModel;
    
    public partial class MantisConnect {
        
        private mc_project_version_addCompletedEventHandler mc_project_version_addCompletedHandler;
        private mc_project_version_updateCompletedEventHandler mc_project_version_updateCompletedHandler;
        private mc_project_version_deleteCompletedEventHandler mc_project_version_deleteCompletedHandler;
        private mc_project_get_released_versionsCompletedEventHandler mc_project_get_released_versionsCompletedHandler;
        private mc_project_get_unreleased_versionsCompletedEventHandler mc_project_get_unreleased_versionsCompletedHandler;
        private mc_project_get_attachmentsCompletedEventHandler mc_project_get_attachmentsCompletedHandler;
        private mc_project_get_custom_fieldsCompletedEventHandler mc_project_get_custom_fieldsCompletedHandler;
        private mc_project_attachment_getCompletedEventHandler mc_project_attachment_getCompletedHandler;
        private mc_project_attachment_addCompletedEventHandler mc_project_attachment_addCompletedHandler;
        private mc_project_attachment_deleteCompletedEventHandler mc_project_attachment_deleteCompletedHandler;
        private mc_project_get_all_subprojectsCompletedEventHandler mc_project_get_all_subprojectsCompletedHandler;
        private mc_filter_getCompletedEventHandler mc_filter_getCompletedHandler;
        private mc_filter_get_issuesCompletedEventHandler mc_filter_get_issuesCompletedHandler;
        private mc_filter_get_issue_headersCompletedEventHandler mc_filter_get_issue_headersCompletedHandler;
        private mc_config_get_stringCompletedEventHandler mc_config_get_stringCompletedHandler;
        private mc_issue_checkinCompletedEventHandler mc_issue_checkinCompletedHandler;
        private mc_user_pref_get_prefCompletedEventHandler mc_user_pref_get_prefCompletedHandler;
        private mc_user_profiles_get_allCompletedEventHandler mc_user_profiles_get_allCompletedHandler;
        private mc_tag_get_allCompletedEventHandler mc_tag_get_allCompletedHandler;
        private mc_tag_addCompletedEventHandler mc_tag_addCompletedHandler;
        private mc_tag_deleteCompletedEventHandler mc_tag_deleteCompletedHandler;
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_issue_updateCompletedEventHandler(object sender, mc_issue_updateCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_loginCompletedEventHandler(object sender, mc_loginCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_addCompletedEventHandler(object sender, mc_project_addCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_add_categoryCompletedEventHandler(object sender, mc_project_add_categoryCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_attachment_addCompletedEventHandler(object sender, mc_project_attachment_addCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_attachment_deleteCompletedEventHandler(object sender, mc_project_attachment_deleteCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_attachment_getCompletedEventHandler(object sender, mc_project_attachment_getCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_deleteCompletedEventHandler(object sender, mc_project_deleteCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_delete_categoryCompletedEventHandler(object sender, mc_project_delete_categoryCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_all_subprojectsCompletedEventHandler(object sender, mc_project_get_all_subprojectsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_attachmentsCompletedEventHandler(object sender, mc_project_get_attachmentsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_categoriesCompletedEventHandler(object sender, mc_project_get_categoriesCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_custom_fieldsCompletedEventHandler(object sender, mc_project_get_custom_fieldsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_id_from_nameCompletedEventHandler(object sender, mc_project_get_id_from_nameCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_issue_headersCompletedEventHandler(object sender, mc_project_get_issue_headersCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_issuesCompletedEventHandler(object sender, mc_project_get_issuesCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_released_versionsCompletedEventHandler(object sender, mc_project_get_released_versionsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_unreleased_versionsCompletedEventHandler(object sender, mc_project_get_unreleased_versionsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_usersCompletedEventHandler(object sender, mc_project_get_usersCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_get_versionsCompletedEventHandler(object sender, mc_project_get_versionsCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_rename_category_by_nameCompletedEventHandler(object sender, mc_project_rename_category_by_nameCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_updateCompletedEventHandler(object sender, mc_project_updateCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_version_addCompletedEventHandler(object sender, mc_project_version_addCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_version_deleteCompletedEventHandler(object sender, mc_project_version_deleteCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_project_version_updateCompletedEventHandler(object sender, mc_project_version_updateCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_projects_get_user_accessibleCompletedEventHandler(object sender, mc_projects_get_user_accessibleCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_tag_addCompletedEventHandler(object sender, mc_tag_addCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_tag_deleteCompletedEventHandler(object sender, mc_tag_deleteCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_tag_get_allCompletedEventHandler(object sender, mc_tag_get_allCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_user_pref_get_prefCompletedEventHandler(object sender, mc_user_pref_get_prefCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_user_profiles_get_allCompletedEventHandler(object sender, mc_user_profiles_get_allCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public delegate void mc_versionCompletedEventHandler(object sender, mc_versionCompletedEventArgs e);
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_config_get_stringCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_config_get_stringCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_access_levelsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_access_levelsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_custom_field_typesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_custom_field_typesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_etasCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_etasCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_getCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_getCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_prioritiesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_prioritiesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_project_statusCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_project_statusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_project_view_statesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_project_view_statesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_projectionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_projectionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_reproducibilitiesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_reproducibilitiesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_resolutionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_resolutionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_severitiesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_severitiesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_statusCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_statusCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_enum_view_statesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_enum_view_statesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ObjectRef[] Result { get { this.RaiseExceptionIfNecessary(); return ((ObjectRef[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_filter_getCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_filter_getCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public FilterData[] Result { get { this.RaiseExceptionIfNecessary(); return ((FilterData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_filter_get_issue_headersCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_filter_get_issue_headersCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public IssueHeaderData[] Result { get { this.RaiseExceptionIfNecessary(); return ((IssueHeaderData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_filter_get_issuesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_filter_get_issuesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public IssueData[] Result { get { this.RaiseExceptionIfNecessary(); return ((IssueData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_addCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_addCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_attachment_addCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_attachment_addCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_attachment_deleteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_attachment_deleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_attachment_getCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_attachment_getCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public byte[] Result { get { this.RaiseExceptionIfNecessary(); return ((byte[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_checkinCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_checkinCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_deleteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_deleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_existsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_existsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_getCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_getCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public IssueData Result { get { this.RaiseExceptionIfNecessary(); return ((IssueData)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_get_biggest_idCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_get_biggest_idCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_get_id_from_summaryCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_get_id_from_summaryCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_note_addCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_note_addCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_note_deleteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_note_deleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_note_updateCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_note_updateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_relationship_addCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_relationship_addCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_relationship_deleteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_relationship_deleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_set_tagsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_set_tagsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_issue_updateCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_issue_updateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_loginCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_loginCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public UserData Result { get { this.RaiseExceptionIfNecessary(); return ((UserData)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_addCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_addCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_add_categoryCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_add_categoryCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_attachment_addCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_attachment_addCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_attachment_deleteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_attachment_deleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_attachment_getCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_attachment_getCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public byte[] Result { get { this.RaiseExceptionIfNecessary(); return ((byte[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_deleteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_deleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_delete_categoryCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_delete_categoryCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_all_subprojectsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_all_subprojectsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string[] Result { get { this.RaiseExceptionIfNecessary(); return ((string[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_attachmentsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_attachmentsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ProjectAttachmentData[] Result { get { this.RaiseExceptionIfNecessary(); return ((ProjectAttachmentData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_categoriesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_categoriesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string[] Result { get { this.RaiseExceptionIfNecessary(); return ((string[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_custom_fieldsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_custom_fieldsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public CustomFieldDefinitionData[] Result { get { this.RaiseExceptionIfNecessary(); return ((CustomFieldDefinitionData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_id_from_nameCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_id_from_nameCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_issue_headersCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_issue_headersCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public IssueHeaderData[] Result { get { this.RaiseExceptionIfNecessary(); return ((IssueHeaderData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_issuesCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_issuesCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public IssueData[] Result { get { this.RaiseExceptionIfNecessary(); return ((IssueData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_released_versionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_released_versionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ProjectVersionData[] Result { get { this.RaiseExceptionIfNecessary(); return ((ProjectVersionData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_unreleased_versionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_unreleased_versionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ProjectVersionData[] Result { get { this.RaiseExceptionIfNecessary(); return ((ProjectVersionData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_usersCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_usersCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public AccountData[] Result { get { this.RaiseExceptionIfNecessary(); return ((AccountData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_get_versionsCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_get_versionsCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ProjectVersionData[] Result { get { this.RaiseExceptionIfNecessary(); return ((ProjectVersionData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_rename_category_by_nameCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_rename_category_by_nameCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_updateCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_updateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_version_addCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_version_addCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_version_deleteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_version_deleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_project_version_updateCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_project_version_updateCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_projects_get_user_accessibleCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_projects_get_user_accessibleCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ProjectData[] Result { get { this.RaiseExceptionIfNecessary(); return ((ProjectData[])(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_tag_addCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_tag_addCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_tag_deleteCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_tag_deleteCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public bool Result { get { this.RaiseExceptionIfNecessary(); return ((bool)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_tag_get_allCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_tag_get_allCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public TagDataSearchResult Result { get { this.RaiseExceptionIfNecessary(); return ((TagDataSearchResult)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_user_pref_get_prefCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_user_pref_get_prefCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_user_profiles_get_allCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_user_profiles_get_allCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public ProfileDataSearchResult Result { get { this.RaiseExceptionIfNecessary(); return ((ProfileDataSearchResult)(this.results[0])); } }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    public partial class mc_versionCompletedEventArgs : AsyncCompletedEventArgs {
        private object[] results;
        internal mc_versionCompletedEventArgs(object[] results, Exception exception, bool cancelled, object userState) : base(exception, cancelled, userState) { this.results = results; }
        public string Result { get { this.RaiseExceptionIfNecessary(); return ((string)(this.results[0])); } }
    }
}
