/*
 * Declares the faculty, delegate and system queue listings and the delegate queue's year filter
 * values. The delegate and system listings take optional filters and a PagedQueryConfiguration.
 */
using System.Collections.Generic;
using SelfEvaluation.Domain.Entities;

namespace SelfEvaluation.Plugins {
    public interface IQueuePlugin {
        List<FacultyQueueItem> GetFacultyQueueItems(User user);
        DelegateQueueView GetDelegateQueueView(User user, QueueShowFilter showFilter, int? yearFilter, string nameFilter, Domain.PagedQueryConfiguration config);
        List<SystemQueueItem> GetSystemQueueItems(User user, int? yearFilter, int? departmentFilter, int? divisionFilter, string nameFilter, Domain.PagedQueryConfiguration config);
        List<LookupListItem<int>> GetDelegateQueueYearFilterValues(User user);
    }
}
