namespace MantisConnect {
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.ComponentModel;
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class AccountData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public string name;
        public string real_name;
        public string email;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class AttachmentData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public string filename;
        [SoapElementAttribute(DataType="integer")]
        public string size;
        public string content_type;
        public System.DateTime date_submitted;
        [SoapElementAttribute(DataType="anyURI")]
        public string download_url;
        [SoapElementAttribute(DataType="integer")]
        public string user_id;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class CustomFieldDefinitionData {
        public ObjectRef field;
        [SoapElementAttribute(DataType="integer")]
        public string type;
        public string possible_values;
        public string default_value;
        public string valid_regexp;
        [SoapElementAttribute(DataType="integer")]
        public string access_level_r;
        [SoapElementAttribute(DataType="integer")]
        public string access_level_rw;
        [SoapElementAttribute(DataType="integer")]
        public string length_min;
        [SoapElementAttribute(DataType="integer")]
        public string length_max;
        public bool advanced;
        public bool display_report;
        public bool display_update;
        public bool display_resolved;
        public bool display_closed;
        public bool require_report;
        public bool require_update;
        public bool require_resolved;
        public bool require_closed;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class CustomFieldValueForIssueData {
        public ObjectRef field;
        public string value;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class FilterData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public AccountData owner;
        [SoapElementAttribute(DataType="integer")]
        public string project_id;
        public bool is_public;
        public string name;
        public string filter_string;
        public string url;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class IssueData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public ObjectRef view_state;
        public System.DateTime last_updated;
        public ObjectRef project;
        public string category;
        public ObjectRef priority;
        public ObjectRef severity;
        public ObjectRef status;
        public AccountData reporter;
        public string summary;
        public string version;
        public string build;
        public string platform;
        public string os;
        public string os_build;
        public ObjectRef reproducibility;
        public System.DateTime date_submitted;
        [SoapElementAttribute(DataType="integer")]
        public string sponsorship_total;
        public AccountData handler;
        public ObjectRef projection;
        public ObjectRef eta;
        public ObjectRef resolution;
        public string fixed_in_version;
        public string target_version;
        public string description;
        public string steps_to_reproduce;
        public string additional_information;
        public AttachmentData[] attachments;
        public RelationshipData[] relationships;
        public IssueNoteData[] notes;
        public CustomFieldValueForIssueData[] custom_fields;
        public System.DateTime due_date;
        public AccountData[] monitors;
        public bool sticky;
        public ObjectRef[] tags;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class IssueHeaderData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        [SoapElementAttribute(DataType="integer")]
        public string view_state;
        public System.DateTime last_updated;
        [SoapElementAttribute(DataType="integer")]
        public string project;
        public string category;
        [SoapElementAttribute(DataType="integer")]
        public string priority;
        [SoapElementAttribute(DataType="integer")]
        public string severity;
        [SoapElementAttribute(DataType="integer")]
        public string status;
        [SoapElementAttribute(DataType="integer")]
        public string reporter;
        public string summary;
        [SoapElementAttribute(DataType="integer")]
        public string handler;
        [SoapElementAttribute(DataType="integer")]
        public string resolution;
        [SoapElementAttribute(DataType="integer")]
        public string attachments_count;
        [SoapElementAttribute(DataType="integer")]
        public string notes_count;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class IssueNoteData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public AccountData reporter;
        public string text;
        public ObjectRef view_state;
        public System.DateTime date_submitted;
        public System.DateTime last_modified;
        [SoapElementAttribute(DataType="integer")]
        public string time_tracking;
        [SoapElementAttribute(DataType="integer")]
        public string note_type;
        public string note_attr;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class ProfileData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        [SoapElementAttribute(DataType="integer")]
        public string user_id;
        public string platform;
        public string os;
        public string os_build;
        public string description;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class ProjectAttachmentData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public string filename;
        public string title;
        public string description;
        [SoapElementAttribute(DataType="integer")]
        public string size;
        public string content_type;
        public System.DateTime date_submitted;
        [SoapElementAttribute(DataType="anyURI")]
        public string download_url;
        [SoapElementAttribute(DataType="integer")]
        public string user_id;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class ProjectData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public string name;
        public ObjectRef status;
        public bool enabled;
        public ObjectRef view_state;
        public ObjectRef access_min;
        public string file_path;
        public string description;
        public ProjectData[] subprojects;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class ProjectVersionData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public string name;
        [SoapElementAttribute(DataType="integer")]
        public string project_id;
        public System.DateTime date_order;
        public string description;
        public bool released;
        public bool obsolete;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class RelationshipData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public ObjectRef type;
        [SoapElementAttribute(DataType="integer")]
        public string target_id;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class TagData {
        [SoapElementAttribute(DataType="integer")]
        public string id;
        public AccountData user_id;
        public string name;
        public string description;
        public System.DateTime date_created;
        public System.DateTime date_updated;
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "0.0.0.0")]
    [System.SerializableAttribute()]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [SoapType(Namespace="http://futureware.biz/mantisconnect")]
    public class UserData {
        public AccountData account_data;
        [SoapElementAttribute(DataType="integer")]
        public string access_level;
        public string timezone;
    }
}
