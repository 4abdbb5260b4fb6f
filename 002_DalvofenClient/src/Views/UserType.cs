/*
 * User roles, from guest through OEM and dealer to Pelnenix staff.
 */
namespace Dalvofen.Client.Views
{
    public enum UserType
    {
        Guest,
        OEM,
        Dealer,
        PelnenixAdmin,
        PelnenixService,
        PelnenixProduction
    }
}
