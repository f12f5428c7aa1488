// Stand-in for the Verto.Vcp framework (no registry serves it): checks.
namespace Verto.Vcp;

public static class Check
{
    public static T NotNull<T>(T value, string parameterName) => value ?? throw new ArgumentNullException(parameterName);

    public static bool IsNullOrWhiteSpace(this string value) => string.IsNullOrWhiteSpace(value);
}
