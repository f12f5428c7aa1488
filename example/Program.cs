// The host's part: starts the module, reports one failed delivery, prints the emails.
using EvreVex.Vcp.Webhooks;
using EvreVex.Vcp.Webhooks.Emailing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Verto.Vcp.Emailing;
using Verto.Vcp.Modularity;
using Verto.Vcp.Users;

// Command-line switches are the only configuration source, so Users, Webhook and Error all come
// from arguments such as Error=text or Users:0:Email=text.
var configuration = new ConfigurationBuilder().AddCommandLine(args).Build();
// AddApplication registers the shared services and runs ConfigureServices on the module and on
// every module it depends on, before the provider is built.
using var provider = new ServiceCollection().AddApplication<VcpWebhooksEmailingModule>(configuration)
    .AddLogging(logging => logging.AddConsole()).BuildServiceProvider();
((InMemoryUserStore)provider.GetRequiredService<IExternalUserLookupServiceProvider>()).Users.AddRange(configuration.GetSection("Users").Get<UserData[]>() ?? []);

// With no Webhook section, a context with default values is used.
var context = configuration.GetSection("Webhook").Get<FailedWebhookNotificationContext>() ?? new();
context.Exception = new Exception(configuration["Error"]);
// Subscribers run one after another on the same context, each awaited before the next starts.
foreach (var subscriber in provider.GetServices<FailedWebhookSubscriber>()) await subscriber.HandleAsync(context);

// The cast needs IEmailSender to resolve to InMemoryEmailSender, or it throws; each collected
// email is printed in queue order.
foreach (var email in ((InMemoryEmailSender)provider.GetRequiredService<IEmailSender>()).Emails) Console.WriteLine($"To: {email.To}\nSubject: {email.Subject}\n\n{email.Body}");
