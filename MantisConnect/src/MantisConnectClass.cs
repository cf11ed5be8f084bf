/*
 * Declares a SOAP web-service client that derives from SoapHttpClientProtocol, which supplies the
 * HTTP transport, URL, credentials and timeout settings. Its members here are public events, one
 * per remote operation, each typed by a delegate named after that operation with a
 * CompletedEventHandler suffix. Callers attach handlers to the event that matches an operation.
 * The events share no state with one another and need no order of subscription.
 */
namespace MantisConnect {
    using System.Xml.Serialization;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    public partial class MantisConnect : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// As a field-like event, its backing delegate is null while it has no subscribers, so any
        /// code raising it must check for null first. Adding the same handler twice makes it run
        /// twice.
        /// </summary>
        public event mc_issue_get_id_from_summaryCompletedEventHandler mc_issue_get_id_from_summaryCompleted;
        
        public event mc_issue_addCompletedEventHandler mc_issue_addCompleted;
        
        public event mc_issue_updateCompletedEventHandler mc_issue_updateCompleted;
        
        public event mc_issue_set_tagsCompletedEventHandler mc_issue_set_tagsCompleted;
        
        /// <summary>
        /// Handlers are combined in subscription order into one multicast delegate, and they run in
        /// that order when the event is raised.
        /// </summary>
        public event mc_issue_deleteCompletedEventHandler mc_issue_deleteCompleted;
        
        public event mc_issue_note_addCompletedEventHandler mc_issue_note_addCompleted;
        
        public event mc_issue_note_deleteCompletedEventHandler mc_issue_note_deleteCompleted;
        
        public event mc_issue_note_updateCompletedEventHandler mc_issue_note_updateCompleted;
        
        public event mc_issue_relationship_addCompletedEventHandler mc_issue_relationship_addCompleted;
        
        public event mc_issue_relationship_deleteCompletedEventHandler mc_issue_relationship_deleteCompleted;
        
        public event mc_issue_attachment_addCompletedEventHandler mc_issue_attachment_addCompleted;
        
        public event mc_issue_attachment_deleteCompletedEventHandler mc_issue_attachment_deleteCompleted;
        
        /// <summary>
        /// Removing a handler with -= drops its most recently added occurrence. Removing a handler
        /// that was never added leaves the list unchanged.
        /// </summary>
        public event mc_issue_attachment_getCompletedEventHandler mc_issue_attachment_getCompleted;
        
        public event mc_project_addCompletedEventHandler mc_project_addCompleted;
        
        public event mc_project_deleteCompletedEventHandler mc_project_deleteCompleted;
        
        public event mc_project_updateCompletedEventHandler mc_project_updateCompleted;
        
        public event mc_project_get_id_from_nameCompletedEventHandler mc_project_get_id_from_nameCompleted;
        
        /// <summary>
        /// Each event keeps its own handler list, so a handler attached here is not invoked for any
        /// other operation's event.
        /// </summary>
        public event mc_project_get_issuesCompletedEventHandler mc_project_get_issuesCompleted;
        
        public event mc_project_get_issue_headersCompletedEventHandler mc_project_get_issue_headersCompleted;
        
        public event mc_project_get_usersCompletedEventHandler mc_project_get_usersCompleted;
        
        public event mc_projects_get_user_accessibleCompletedEventHandler mc_projects_get_user_accessibleCompleted;
        
        public event mc_project_get_categoriesCompletedEventHandler mc_project_get_categoriesCompleted;
        
        public event mc_project_add_categoryCompletedEventHandler mc_project_add_categoryCompleted;
        
        public event mc_project_delete_categoryCompletedEventHandler mc_project_delete_categoryCompleted;
        
        public event mc_project_rename_category_by_nameCompletedEventHandler mc_project_rename_category_by_nameCompleted;
        
        public event mc_project_get_versionsCompletedEventHandler mc_project_get_versionsCompleted;
    }
}
