// Stand-in for the identity module: in-memory users of the current tenant.
using Verto.Vcp.Modularity;
using Verto.Vcp.MultiTenancy;

namespace Verto.Vcp.Users;

public class VcpUsersAbstractionModule : VcpModule;

public record UserData(Guid Id, Guid? TenantId, string UserName, string Email);

public interface IExternalUserLookupServiceProvider
{
    Task<UserData> FindByIdAsync(Guid id);

    Task<UserData> FindByUserNameAsync(string userName);
}

public class InMemoryUserStore(ICurrentTenant currentTenant) : IExternalUserLookupServiceProvider
{
    public List<UserData> Users { get; } = [];

    public Task<UserData> FindByIdAsync(Guid id) => Find(u => u.Id == id);

    public Task<UserData> FindByUserNameAsync(string userName) => Find(u => u.UserName == userName);

    private Task<UserData> Find(Func<UserData, bool> match) =>
        Task.FromResult(Users.FirstOrDefault(u => u.TenantId == currentTenant.Id && match(u)));
}
