// Stand-in for Verto.Vcp multi-tenancy.
namespace Verto.Vcp.MultiTenancy;

public interface ICurrentTenant
{
    Guid? Id { get; }

    IDisposable Change(Guid? id);
}

public class CurrentTenant : ICurrentTenant
{
    private readonly AsyncLocal<Guid?> current = new();

    public Guid? Id => current.Value;

    public IDisposable Change(Guid? id)
    {
        var scope = new TenantScope(current, current.Value);
        current.Value = id;
        return scope;
    }

    private sealed class TenantScope(AsyncLocal<Guid?> current, Guid? previous) : IDisposable
    {
        public void Dispose() => current.Value = previous;
    }
}
