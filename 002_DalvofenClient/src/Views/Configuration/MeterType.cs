/*
 * Meter kinds: OBC, PBU with HMI, or PBU only.
 */
namespace Dalvofen.Client.Views.Configuration
{
    public enum MeterType
    {
        OBC,
        PBU_HMI,
        PBU_ONLY,
    }
}
