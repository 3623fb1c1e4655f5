/*
 * Stamps creation and update time and user name onto entities that implement IHaveAuditInformation
 * just before NHibernate inserts or updates them; other entities pass untouched. SessionFactory
 * registers it for both events.
 */
namespace SelfEvaluation.Helpers;

using NHibernate.Event;
using NHibernate.Persister.Entity;
using System;
using System.Web;

/// <summary>
/// Serializable is needed because SessionFactory saves the NHibernate configuration, which holds
/// this listener, with BinaryFormatter.
/// </summary>
[Serializable]
public class AuditEventListener : IPreUpdateEventListener, IPreInsertEventListener
{
    public bool OnPreUpdate(PreUpdateEvent @event)
    {
        var auditInfo = @event.Entity as IHaveAuditInformation;
    
        if(auditInfo == null)
            return false;
    
        var now = DateTime.Now;
        // Needs a current HTTP context with session state; with no Username entry the text
        // 'unknown' is recorded.
        var username = (HttpContext.Current.Session["Username"] ?? "unknown").ToString();
    
        // NHibernate writes the State array, not the entity, to the database, so the values go
        // there; setting the entity too keeps the in-memory object matching the row.
        Set(@event.Persister, @event.State, "UpdatedAt", now);
        Set(@event.Persister, @event.State, "UpdatedBy", username);

        auditInfo.UpdatedAt = now;
        auditInfo.UpdatedBy = username;
    
        // Returning false lets the update go ahead; true would veto it.
        return false;
    }
    
    public bool OnPreInsert(PreInsertEvent @event)
    {
        var auditInfo = @event.Entity as IHaveAuditInformation;
    
        if(auditInfo == null)
                return false;
    
        var now = DateTime.Now;
        var username = (HttpContext.Current.Session["Username"] ?? "unknown").ToString();
    
        Set(@event.Persister, @event.State, "CreatedAt", now);
        Set(@event.Persister, @event.State, "CreatedBy", username);
        Set(@event.Persister, @event.State, "UpdatedAt", now);
        Set(@event.Persister, @event.State, "UpdatedBy", username);

        auditInfo.CreatedAt = now;
        auditInfo.CreatedBy = username;
        auditInfo.UpdatedAt = now;
        auditInfo.UpdatedBy = username;
    
        return false;
    }
    
    public System.Threading.Tasks.Task<bool> OnPreUpdateAsync(PreUpdateEvent @event, System.Threading.CancellationToken cancellationToken)
    {
        return System.Threading.Tasks.Task.FromResult(OnPreUpdate(@event));
    }

    public System.Threading.Tasks.Task<bool> OnPreInsertAsync(PreInsertEvent @event, System.Threading.CancellationToken cancellationToken)
    {
        return System.Threading.Tasks.Task.FromResult(OnPreInsert(@event));
    }

    private void Set(IEntityPersister persister, object[] state, string propertyName, object value)
    {
        // Properties the mapping lacks are skipped, so an entity may map only some of the audit
        // columns.
        var index = Array.IndexOf(persister.PropertyNames, propertyName);
    
        if (index == -1)
            return;
    
        state[index] = value;
    }
}
