/*
 * Enumerates the two registrable products: Cash and Tournaments.
 */
namespace RegistrationState
{
    internal enum RegistrationProduct
    {
        Cash,
        Tournaments
    }
}
