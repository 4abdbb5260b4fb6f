/*
 * Update targets: MC, HMI, PBU and BMS.
 */
namespace Dalvofen.Client.Views
{
    public enum UpdateType
    {
        MC,
        HMI,
        PBU,
        BMS
    }
}
