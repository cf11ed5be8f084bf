/*
 * Part of a SOAP client proxy built on SoapHttpClientProtocol, holding event accessors for
 * asynchronous call completion and four remote operations, each offered as a blocking call and as
 * an event-based asynchronous call. The blocking methods pass an operation name and an argument
 * array to Invoke and cast the first result. The asynchronous methods create one
 * SendOrPostCallback per operation on first use and hand it to InvokeAsync together with the
 * caller's userState. That callback later wraps the InvokeCompletedEventArgs in an
 * operation-specific args object and raises the matching Completed event. Event handlers live in
 * per-event delegate fields that are updated with compare-and-swap loops instead of locks, so
 * concurrent subscriptions don't overwrite each other.
 */
namespace MantisConnect {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    public partial class MantisConnect : SoapHttpClientProtocol {

        /// <summary>
        /// Handlers are kept in the delegate field mc_project_version_addCompletedHandler and changed without a lock. Each accessor
        /// builds a new delegate and installs it only if mc_project_version_addCompletedHandler still holds the one it started from.
        /// </summary>
        public event mc_project_version_addCompletedEventHandler mc_project_version_addCompleted {
            // value may be null. Delegate.Combine(original, null) returns original, so the swap
            // writes back the same reference and the add has no effect.
            add {
                // The snapshot is taken once. Later rounds reuse the value that CompareExchange
                // hands back, so mc_project_version_addCompletedHandler is not read again inside the loop.
                mc_project_version_addCompletedEventHandler current = this.mc_project_version_addCompletedHandler;
                // original is declared outside the do block because the while condition reads it,
                // and a do-while condition cannot see variables declared inside the body.
                mc_project_version_addCompletedEventHandler original;
                do {
                    // Each round builds on the latest value seen. On the first pass that is the
                    // snapshot above, and on a retry it is what CompareExchange reported.
                    original = current;
                    // Combine returns a new delegate and leaves original untouched, because
                    // delegates are immutable. The cast is needed because Combine is typed as
                    // returning Delegate. For example, the field holds A, this thread builds A+B,
                    // and another thread installs A+C first. The swap then returns A+C, so the
                    // next round builds A+C+B and installs it.
                    mc_project_version_addCompletedEventHandler combined = (mc_project_version_addCompletedEventHandler)Delegate.Combine(original, value);
                    // This succeeds only when mc_project_version_addCompletedHandler still equals original. Otherwise another add or
                    // remove got in first, and current now holds its result. The loop then redoes
                    // the combine on top of that result, so neither change is lost.
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_version_addCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            // Remove mirrors add with the same snapshot, rebuild, swap and retry steps, so a stale
            // reduced list never replaces a concurrent add.
            remove {
                mc_project_version_addCompletedEventHandler current = this.mc_project_version_addCompletedHandler;
                mc_project_version_addCompletedEventHandler original;
                do {
                    // Remove looks for value's invocation list as one contiguous run. Removing A+B
                    // from A+B+C gives C. Removing B+A from A+B+C finds no run and returns
                    // original.
                    original = current;
                    // Remove drops only the last occurrence of value, so a handler added twice
                    // needs two removals. Removing an absent handler returns original. Removing
                    // the only handler leaves mc_project_version_addCompletedHandler null.
                    mc_project_version_addCompletedEventHandler reduced = (mc_project_version_addCompletedEventHandler)Delegate.Remove(original, value);
                    // ReferenceEquals, not ==, decides success. Delegate == compares invocation
                    // lists by value, but the loop needs to know whether CompareExchange found the
                    // exact object that was read.
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_version_addCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// These are the same compare-and-swap accessors as mc_project_version_addCompleted, with
        /// handlers stored in mc_project_version_updateCompletedHandler.
        /// </summary>
        public event mc_project_version_updateCompletedEventHandler mc_project_version_updateCompleted {
            // Each event has its own delegate field, so a retry here comes only from a concurrent
            // add or remove on mc_project_version_updateCompleted and never from activity on
            // another event.
            add {
                mc_project_version_updateCompletedEventHandler current = this.mc_project_version_updateCompletedHandler;
                mc_project_version_updateCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_version_updateCompletedEventHandler combined = (mc_project_version_updateCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_version_updateCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_project_version_updateCompletedEventHandler current = this.mc_project_version_updateCompletedHandler;
                mc_project_version_updateCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_version_updateCompletedEventHandler reduced = (mc_project_version_updateCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_version_updateCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_project_version_deleteCompletedHandler.
        /// </summary>
        public event mc_project_version_deleteCompletedEventHandler mc_project_version_deleteCompleted {
            // Combine keeps duplicates. Adding the same handler twice stores it twice, and it then
            // runs twice each time the event is raised.
            add {
                mc_project_version_deleteCompletedEventHandler current = this.mc_project_version_deleteCompletedHandler;
                mc_project_version_deleteCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_version_deleteCompletedEventHandler combined = (mc_project_version_deleteCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_version_deleteCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_project_version_deleteCompletedEventHandler current = this.mc_project_version_deleteCompletedHandler;
                mc_project_version_deleteCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_version_deleteCompletedEventHandler reduced = (mc_project_version_deleteCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_version_deleteCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_project_get_released_versionsCompletedHandler.
        /// </summary>
        public event mc_project_get_released_versionsCompletedEventHandler mc_project_get_released_versionsCompleted {
            // The loop has no retry limit. A failed swap means some other thread's swap landed, so
            // every round lets some thread make progress, and this one ends once its own swap
            // lands.
            add {
                mc_project_get_released_versionsCompletedEventHandler current = this.mc_project_get_released_versionsCompletedHandler;
                mc_project_get_released_versionsCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_get_released_versionsCompletedEventHandler combined = (mc_project_get_released_versionsCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_released_versionsCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_project_get_released_versionsCompletedEventHandler current = this.mc_project_get_released_versionsCompletedHandler;
                mc_project_get_released_versionsCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_get_released_versionsCompletedEventHandler reduced = (mc_project_get_released_versionsCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_released_versionsCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_project_get_unreleased_versionsCompletedHandler.
        /// </summary>
        public event mc_project_get_unreleased_versionsCompletedEventHandler mc_project_get_unreleased_versionsCompleted {
            // The order of the invocation list follows the swaps that land, not the order of the
            // calls. When two adds race, the handler whose swap lands first comes first in the
            // list.
            add {
                mc_project_get_unreleased_versionsCompletedEventHandler current = this.mc_project_get_unreleased_versionsCompletedHandler;
                mc_project_get_unreleased_versionsCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_get_unreleased_versionsCompletedEventHandler combined = (mc_project_get_unreleased_versionsCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_unreleased_versionsCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_project_get_unreleased_versionsCompletedEventHandler current = this.mc_project_get_unreleased_versionsCompletedHandler;
                mc_project_get_unreleased_versionsCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_get_unreleased_versionsCompletedEventHandler reduced = (mc_project_get_unreleased_versionsCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_unreleased_versionsCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_project_get_attachmentsCompletedHandler.
        /// </summary>
        public event mc_project_get_attachmentsCompletedEventHandler mc_project_get_attachmentsCompleted {
            // Combine throws only when the two delegates differ in type. Both here are
            // mc_project_get_attachmentsCompletedEventHandler, so that case cannot occur.
            add {
                mc_project_get_attachmentsCompletedEventHandler current = this.mc_project_get_attachmentsCompletedHandler;
                mc_project_get_attachmentsCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_get_attachmentsCompletedEventHandler combined = (mc_project_get_attachmentsCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_attachmentsCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_project_get_attachmentsCompletedEventHandler current = this.mc_project_get_attachmentsCompletedHandler;
                mc_project_get_attachmentsCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_get_attachmentsCompletedEventHandler reduced = (mc_project_get_attachmentsCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_attachmentsCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_project_get_custom_fieldsCompletedHandler.
        /// </summary>
        public event mc_project_get_custom_fieldsCompletedEventHandler mc_project_get_custom_fieldsCompleted {
            // The initial read is a plain field read. A stale value costs at most extra rounds,
            // because CompareExchange always compares against the live field.
            add {
                mc_project_get_custom_fieldsCompletedEventHandler current = this.mc_project_get_custom_fieldsCompletedHandler;
                mc_project_get_custom_fieldsCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_get_custom_fieldsCompletedEventHandler combined = (mc_project_get_custom_fieldsCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_custom_fieldsCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_project_get_custom_fieldsCompletedEventHandler current = this.mc_project_get_custom_fieldsCompletedHandler;
                mc_project_get_custom_fieldsCompletedEventHandler original;
                do {
                    original = current;
                    // If a concurrent add forces a retry, Remove runs again on the rebuilt list,
                    // and it still finds the handler because that list keeps every earlier entry.
                    mc_project_get_custom_fieldsCompletedEventHandler reduced = (mc_project_get_custom_fieldsCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_custom_fieldsCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_project_attachment_getCompletedHandler.
        /// </summary>
        public event mc_project_attachment_getCompletedEventHandler mc_project_attachment_getCompleted {
            // Remove matches delegates by target and method. A new delegate made from the same
            // instance method and object therefore removes an earlier subscription.
            add {
                mc_project_attachment_getCompletedEventHandler current = this.mc_project_attachment_getCompletedHandler;
                mc_project_attachment_getCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_attachment_getCompletedEventHandler combined = (mc_project_attachment_getCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_attachment_getCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_project_attachment_getCompletedEventHandler current = this.mc_project_attachment_getCompletedHandler;
                mc_project_attachment_getCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_attachment_getCompletedEventHandler reduced = (mc_project_attachment_getCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_attachment_getCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_project_attachment_addCompletedHandler.
        /// </summary>
        public event mc_project_attachment_addCompletedEventHandler mc_project_attachment_addCompleted {
            add {
                mc_project_attachment_addCompletedEventHandler current = this.mc_project_attachment_addCompletedHandler;
                mc_project_attachment_addCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_attachment_addCompletedEventHandler combined = (mc_project_attachment_addCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_attachment_addCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            // Two identical lambda expressions written separately don't compare equal. To
            // unsubscribe a lambda, keep the delegate that was added in a variable and pass that
            // same delegate to remove.
            remove {
                mc_project_attachment_addCompletedEventHandler current = this.mc_project_attachment_addCompletedHandler;
                mc_project_attachment_addCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_attachment_addCompletedEventHandler reduced = (mc_project_attachment_addCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_attachment_addCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_project_attachment_deleteCompletedHandler.
        /// </summary>
        public event mc_project_attachment_deleteCompletedEventHandler mc_project_attachment_deleteCompleted {
            // Interlocked.CompareExchange acts as a full memory barrier, so any later read of
            // mc_project_attachment_deleteCompletedHandler sees the whole new invocation list.
            add {
                mc_project_attachment_deleteCompletedEventHandler current = this.mc_project_attachment_deleteCompletedHandler;
                mc_project_attachment_deleteCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_attachment_deleteCompletedEventHandler combined = (mc_project_attachment_deleteCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_attachment_deleteCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_project_attachment_deleteCompletedEventHandler current = this.mc_project_attachment_deleteCompletedHandler;
                mc_project_attachment_deleteCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_attachment_deleteCompletedEventHandler reduced = (mc_project_attachment_deleteCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_attachment_deleteCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_project_get_all_subprojectsCompletedHandler.
        /// </summary>
        public event mc_project_get_all_subprojectsCompletedEventHandler mc_project_get_all_subprojectsCompleted {
            // Any reference already taken to the old delegate keeps the old invocation list after
            // this add, since only the field is replaced.
            add {
                mc_project_get_all_subprojectsCompletedEventHandler current = this.mc_project_get_all_subprojectsCompletedHandler;
                mc_project_get_all_subprojectsCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_get_all_subprojectsCompletedEventHandler combined = (mc_project_get_all_subprojectsCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_all_subprojectsCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_project_get_all_subprojectsCompletedEventHandler current = this.mc_project_get_all_subprojectsCompletedHandler;
                mc_project_get_all_subprojectsCompletedEventHandler original;
                do {
                    original = current;
                    mc_project_get_all_subprojectsCompletedEventHandler reduced = (mc_project_get_all_subprojectsCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_project_get_all_subprojectsCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_filter_getCompletedHandler.
        /// </summary>
        public event mc_filter_getCompletedEventHandler mc_filter_getCompleted {
            add {
                mc_filter_getCompletedEventHandler current = this.mc_filter_getCompletedHandler;
                mc_filter_getCompletedEventHandler original;
                do {
                    original = current;
                    mc_filter_getCompletedEventHandler combined = (mc_filter_getCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_filter_getCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            // If nothing was ever added, original is null. Remove(null, value) then returns null,
            // and swapping null for null ends the loop after one round.
            remove {
                mc_filter_getCompletedEventHandler current = this.mc_filter_getCompletedHandler;
                mc_filter_getCompletedEventHandler original;
                do {
                    original = current;
                    mc_filter_getCompletedEventHandler reduced = (mc_filter_getCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_filter_getCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_filter_get_issuesCompletedHandler.
        /// </summary>
        public event mc_filter_get_issuesCompletedEventHandler mc_filter_get_issuesCompleted {
            // Each successful add copies the whole invocation list into a new delegate, so the
            // work of one add grows with the number of handlers already present.
            add {
                mc_filter_get_issuesCompletedEventHandler current = this.mc_filter_get_issuesCompletedHandler;
                mc_filter_get_issuesCompletedEventHandler original;
                do {
                    original = current;
                    mc_filter_get_issuesCompletedEventHandler combined = (mc_filter_get_issuesCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_filter_get_issuesCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_filter_get_issuesCompletedEventHandler current = this.mc_filter_get_issuesCompletedHandler;
                mc_filter_get_issuesCompletedEventHandler original;
                do {
                    original = current;
                    mc_filter_get_issuesCompletedEventHandler reduced = (mc_filter_get_issuesCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_filter_get_issuesCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_filter_get_issue_headersCompletedHandler.
        /// </summary>
        public event mc_filter_get_issue_headersCompletedEventHandler mc_filter_get_issue_headersCompleted {
            // A multicast value is appended with its whole list in order. Adding B+C to A gives
            // A+B+C.
            add {
                mc_filter_get_issue_headersCompletedEventHandler current = this.mc_filter_get_issue_headersCompletedHandler;
                mc_filter_get_issue_headersCompletedEventHandler original;
                do {
                    original = current;
                    mc_filter_get_issue_headersCompletedEventHandler combined = (mc_filter_get_issue_headersCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_filter_get_issue_headersCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_filter_get_issue_headersCompletedEventHandler current = this.mc_filter_get_issue_headersCompletedHandler;
                mc_filter_get_issue_headersCompletedEventHandler original;
                do {
                    original = current;
                    mc_filter_get_issue_headersCompletedEventHandler reduced = (mc_filter_get_issue_headersCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_filter_get_issue_headersCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_config_get_stringCompletedHandler.
        /// </summary>
        public event mc_config_get_stringCompletedEventHandler mc_config_get_stringCompleted {
            add {
                mc_config_get_stringCompletedEventHandler current = this.mc_config_get_stringCompletedHandler;
                mc_config_get_stringCompletedEventHandler original;
                do {
                    original = current;
                    mc_config_get_stringCompletedEventHandler combined = (mc_config_get_stringCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_config_get_stringCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            // Removing B from A+B+C leaves A+C, and the remaining handlers keep their relative
            // order.
            remove {
                mc_config_get_stringCompletedEventHandler current = this.mc_config_get_stringCompletedHandler;
                mc_config_get_stringCompletedEventHandler original;
                do {
                    original = current;
                    mc_config_get_stringCompletedEventHandler reduced = (mc_config_get_stringCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_config_get_stringCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_issue_checkinCompletedHandler.
        /// </summary>
        public event mc_issue_checkinCompletedEventHandler mc_issue_checkinCompleted {
            // A failed round throws combined away. Only a swap that lands publishes it, so no
            // other code has seen it.
            add {
                mc_issue_checkinCompletedEventHandler current = this.mc_issue_checkinCompletedHandler;
                mc_issue_checkinCompletedEventHandler original;
                do {
                    original = current;
                    mc_issue_checkinCompletedEventHandler combined = (mc_issue_checkinCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_issue_checkinCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_issue_checkinCompletedEventHandler current = this.mc_issue_checkinCompletedHandler;
                mc_issue_checkinCompletedEventHandler original;
                do {
                    original = current;
                    mc_issue_checkinCompletedEventHandler reduced = (mc_issue_checkinCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_issue_checkinCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_user_pref_get_prefCompletedHandler.
        /// </summary>
        public event mc_user_pref_get_prefCompletedEventHandler mc_user_pref_get_prefCompleted {
            // With no concurrent subscribers the loop runs once, because the first swap returns
            // the same reference that was read.
            add {
                mc_user_pref_get_prefCompletedEventHandler current = this.mc_user_pref_get_prefCompletedHandler;
                mc_user_pref_get_prefCompletedEventHandler original;
                do {
                    original = current;
                    mc_user_pref_get_prefCompletedEventHandler combined = (mc_user_pref_get_prefCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_user_pref_get_prefCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_user_pref_get_prefCompletedEventHandler current = this.mc_user_pref_get_prefCompletedHandler;
                mc_user_pref_get_prefCompletedEventHandler original;
                do {
                    original = current;
                    mc_user_pref_get_prefCompletedEventHandler reduced = (mc_user_pref_get_prefCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_user_pref_get_prefCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_user_profiles_get_allCompletedHandler.
        /// </summary>
        public event mc_user_profiles_get_allCompletedEventHandler mc_user_profiles_get_allCompleted {
            add {
                mc_user_profiles_get_allCompletedEventHandler current = this.mc_user_profiles_get_allCompletedHandler;
                mc_user_profiles_get_allCompletedEventHandler original;
                do {
                    original = current;
                    mc_user_profiles_get_allCompletedEventHandler combined = (mc_user_profiles_get_allCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_user_profiles_get_allCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_user_profiles_get_allCompletedEventHandler current = this.mc_user_profiles_get_allCompletedHandler;
                mc_user_profiles_get_allCompletedEventHandler original;
                do {
                    original = current;
                    // Two threads that each remove A from A+A take one copy each. The thread that
                    // loses the race retries on A and leaves null.
                    mc_user_profiles_get_allCompletedEventHandler reduced = (mc_user_profiles_get_allCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_user_profiles_get_allCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_tag_get_allCompletedHandler.
        /// </summary>
        public event mc_tag_get_allCompletedEventHandler mc_tag_get_allCompleted {
            add {
                mc_tag_get_allCompletedEventHandler current = this.mc_tag_get_allCompletedHandler;
                mc_tag_get_allCompletedEventHandler original;
                do {
                    original = current;
                    mc_tag_get_allCompletedEventHandler combined = (mc_tag_get_allCompletedEventHandler)Delegate.Combine(original, value);
                    // The value installed here stays in mc_tag_get_allCompletedHandler until a
                    // later add or remove swaps in another delegate.
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_tag_get_allCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_tag_get_allCompletedEventHandler current = this.mc_tag_get_allCompletedHandler;
                mc_tag_get_allCompletedEventHandler original;
                do {
                    original = current;
                    mc_tag_get_allCompletedEventHandler reduced = (mc_tag_get_allCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_tag_get_allCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_tag_addCompletedHandler.
        /// </summary>
        public event mc_tag_addCompletedEventHandler mc_tag_addCompleted {
            add {
                mc_tag_addCompletedEventHandler current = this.mc_tag_addCompletedHandler;
                mc_tag_addCompletedEventHandler original;
                do {
                    original = current;
                    mc_tag_addCompletedEventHandler combined = (mc_tag_addCompletedEventHandler)Delegate.Combine(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_tag_addCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_tag_addCompletedEventHandler current = this.mc_tag_addCompletedHandler;
                mc_tag_addCompletedEventHandler original;
                do {
                    original = current;
                    mc_tag_addCompletedEventHandler reduced = (mc_tag_addCompletedEventHandler)Delegate.Remove(original, value);
                    // When value is absent the reduced list is original itself. The swap then
                    // stores the same reference, so an unknown handler is ignored without error.
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_tag_addCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }

        /// <summary>
        /// The same compare-and-swap accessors store handlers in mc_tag_deleteCompletedHandler.
        /// </summary>
        public event mc_tag_deleteCompletedEventHandler mc_tag_deleteCompleted {
            add {
                mc_tag_deleteCompletedEventHandler current = this.mc_tag_deleteCompletedHandler;
                mc_tag_deleteCompletedEventHandler original;
                do {
                    original = current;
                    mc_tag_deleteCompletedEventHandler combined = (mc_tag_deleteCompletedEventHandler)Delegate.Combine(original, value);
                    // The typed generic CompareExchange overload keeps
                    // mc_tag_deleteCompletedHandler statically typed, so no cast is needed on the
                    // value it returns.
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_tag_deleteCompletedHandler, combined, original);
                } while (!object.ReferenceEquals(current, original));
            }
            remove {
                mc_tag_deleteCompletedEventHandler current = this.mc_tag_deleteCompletedHandler;
                mc_tag_deleteCompletedEventHandler original;
                do {
                    original = current;
                    mc_tag_deleteCompletedEventHandler reduced = (mc_tag_deleteCompletedEventHandler)Delegate.Remove(original, value);
                    current = System.Threading.Interlocked.CompareExchange(ref this.mc_tag_deleteCompletedHandler, reduced, original);
                } while (!object.ReferenceEquals(current, original));
            }
        }
        
        /// <summary>
        /// SoapRpcMethodAttribute makes this call RPC-style SOAP. The first string is sent as the
        /// SOAPAction value, and the request and response wrappers use the given namespaces. The
        /// return attribute names the result element return.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_version", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public string mc_version() {
            // Invoke looks up this method's SOAP description by the name passed in, so the string
            // must match the method name, and renaming one without the other breaks the call. The
            // empty array sends no parameters. Invoke blocks until the response is read, and
            // throws on a SOAP fault or a transport error.
            object[] results = this.Invoke("mc_version", new object[0]);
            // The return value comes back as the first element of the results array. A null result
            // stays null after the cast.
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// This overload passes null as userState, so handlers see a null UserState for this call.
        /// </summary>
        public void mc_versionAsync() {
            this.mc_versionAsync(null);
        }
        
        public void mc_versionAsync(object userState) {
            // The callback is built once and kept in mc_versionOperationCompleted, so later
            // asynchronous calls reuse that instance instead of allocating another delegate.
            if ((this.mc_versionOperationCompleted == null)) {
                this.mc_versionOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_versionOperationCompleted);
            }
            // InvokeAsync returns at once. When a reply, fault or cancellation arrives, the
            // callback is posted through the synchronization context captured at this call, which
            // in a UI application is the calling thread.
            this.InvokeAsync("mc_version", new object[0], this.mc_versionOperationCompleted, userState);
        }
        
        /// <summary>
        /// arg is the InvokeCompletedEventArgs that InvokeAsync passes to the callback. Its Results
        /// holds the parsed reply when the call succeeded.
        /// </summary>
        private void Onmc_versionOperationCompleted(object arg) {
            // With no subscribers the outcome, including any error, is dropped silently.
            if ((this.mc_versionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The general args are repackaged as mc_versionCompletedEventArgs so handlers
                // receive a type tied to this operation. Results, Error, Cancelled and UserState
                // pass through unchanged.
                this.mc_versionCompleted(this, new mc_versionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This uses the same RPC shape as mc_version, with the action naming mc_login and the
        /// result element again named return.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_login", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public UserData mc_login(string username, string password) {
            // Invoke matches array entries to this method's parameters by position, so username
            // must stay first and password second.
            object[] results = this.Invoke("mc_login", new object[] {
                        username,
                        password});
            // The single return element is cast to UserData. If the serializer produced another
            // type, the cast throws InvalidCastException.
            return ((UserData)(results[0]));
        }
        
        /// <summary>
        /// This convenience overload forwards a null userState.
        /// </summary>
        public void mc_loginAsync(string username, string password) {
            this.mc_loginAsync(username, password, null);
        }
        
        /// <summary>
        /// userState is handed back unchanged in the completed args, so one handler serving several
        /// pending logins can tell them apart.
        /// </summary>
        public void mc_loginAsync(string username, string password, object userState) {
            if ((this.mc_loginOperationCompleted == null)) {
                // The callback is created lazily, just as for mc_version, and reused across every
                // later mc_loginAsync call.
                this.mc_loginOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_loginOperationCompleted);
            }
            // The argument array is built now, so changing the caller's variables after this call
            // does not change what is sent.
            this.InvokeAsync("mc_login", new object[] {
                        username,
                        password}, this.mc_loginOperationCompleted, userState);
        }
        
        /// <summary>
        /// This runs once per completed mc_loginAsync call, after a reply, a fault or a
        /// cancellation.
        /// </summary>
        private void Onmc_loginOperationCompleted(object arg) {
            if ((this.mc_loginCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // A failure arrives as invokeArgs.Error rather than as an exception at the call
                // site. Handlers must check Error and Cancelled before using the result.
                this.mc_loginCompleted(this, new mc_loginCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// The action URI and namespaces follow the same layout as the other operations, with
        /// mc_enum_status as the final path segment.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_status", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_status(string username, string password) {
            // Each call carries username and password as its own arguments. Nothing here keeps
            // them from an earlier mc_login call.
            object[] results = this.Invoke("mc_enum_status", new object[] {
                        username,
                        password});
            // The result is cast to an ObjectRef array. A null reply stays null, so callers should
            // check for it before reading a length.
            return ((ObjectRef[])(results[0]));
        }
        
        /// <summary>
        /// This overload forwards a null userState.
        /// </summary>
        public void mc_enum_statusAsync(string username, string password) {
            this.mc_enum_statusAsync(username, password, null);
        }
        
        /// <summary>
        /// This follows the same pattern as mc_loginAsync, with the same parameter order as the
        /// blocking mc_enum_status.
        /// </summary>
        public void mc_enum_statusAsync(string username, string password, object userState) {
            // mc_enum_statusOperationCompleted is separate from the other operations' callbacks,
            // so each operation raises only its own Completed event.
            if ((this.mc_enum_statusOperationCompleted == null)) {
                this.mc_enum_statusOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_statusOperationCompleted);
            }
            // The operation name passed here must match the blocking method's name, because
            // InvokeAsync uses that name to find the SOAP description.
            this.InvokeAsync("mc_enum_status", new object[] {
                        username,
                        password}, this.mc_enum_statusOperationCompleted, userState);
        }
        
        /// <summary>
        /// This is the completion step for mc_enum_statusAsync, invoked through the captured
        /// synchronization context.
        /// </summary>
        private void Onmc_enum_statusOperationCompleted(object arg) {
            if ((this.mc_enum_statusCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // The result array stays inside Results and is wrapped in
                // mc_enum_statusCompletedEventArgs along with the error, cancellation flag and
                // userState.
                this.mc_enum_statusCompleted(this, new mc_enum_statusCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <summary>
        /// This uses the same RPC layout, with the action ending in mc_enum_priorities.
        /// </summary>
        [System.Web.Services.Protocols.SoapRpcMethodAttribute("http://www.mantisbt.org/bugs/api/soap/mantisconnect.php/mc_enum_priorities", RequestNamespace="http://futureware.biz/mantisconnect", ResponseNamespace="http://futureware.biz/mantisconnect")]
        [return: System.Xml.Serialization.SoapElementAttribute("return")]
        public ObjectRef[] mc_enum_priorities(string username, string password) {
            // The credentials go as positional parameters, in the order the method declares them.
            object[] results = this.Invoke("mc_enum_priorities", new object[] {
                        username,
                        password});
            // The first result is cast to ObjectRef[], and a null reply stays null.
            return ((ObjectRef[])(results[0]));
        }
        
        /// <summary>
        /// This forwards a null userState to the full overload.
        /// </summary>
        public void mc_enum_prioritiesAsync(string username, string password) {
            this.mc_enum_prioritiesAsync(username, password, null);
        }
        
        /// <summary>
        /// The flow matches mc_enum_statusAsync, with its own callback field and Completed event.
        /// </summary>
        public void mc_enum_prioritiesAsync(string username, string password, object userState) {
            // The check-then-create leaves one stored callback in normal use, and later calls skip
            // the allocation.
            if ((this.mc_enum_prioritiesOperationCompleted == null)) {
                this.mc_enum_prioritiesOperationCompleted = new System.Threading.SendOrPostCallback(this.Onmc_enum_prioritiesOperationCompleted);
            }
            // The call is queued and returns at once. The outcome is reported only through
            // mc_enum_prioritiesCompleted.
            this.InvokeAsync("mc_enum_priorities", new object[] {
                        username,
                        password}, this.mc_enum_prioritiesOperationCompleted, userState);
        }
        
        /// <summary>
        /// This runs after mc_enum_prioritiesAsync finishes. arg holds the general
        /// InvokeCompletedEventArgs.
        /// </summary>
        private void Onmc_enum_prioritiesOperationCompleted(object arg) {
            if ((this.mc_enum_prioritiesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                // Handlers receive this proxy as sender, together with typed args that carry the
                // raw results, any error, the cancellation flag and the caller's userState.
                this.mc_enum_prioritiesCompleted(this, new mc_enum_prioritiesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }
}
