/*
 * Gender values stored as short; Male and Female are separate bits, Unknown is 0.
 */
namespace rad.ReplyAssistant.Core.Model
{
    public enum Gender : short
    {
        Unknown     = 0,
        Male        = 1 << 0,
        Female      = 1 << 1
    }
}
