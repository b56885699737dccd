// Stand-in for the maker's registration library AbRegistration (not in this tree): nobody is registered here, so
// there is no registered e-mail address and nothing unlocks the full version.
namespace AbRegistration
{
    public static class AbRegistrationFacade
    {
        /// <summary>
        /// The e-mail address the product is registered to: empty, as nobody is registered.
        /// </summary>
        public static string GetUserEmail()
        {
            return string.Empty;
        }
    }
}
