/*
 * Exposes one read-only flag, IsWifiOnly, for implementations to supply.
 */
namespace LorleTro.Common.Util
{
    public interface ISettingsProvider
    {
        bool IsWifiOnly { get; }
    }
}
