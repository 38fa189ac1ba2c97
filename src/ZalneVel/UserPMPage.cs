using SolidWorks.Interop.sldworks;

namespace ZalneVel
{
    /// <summary>
    /// The add-in's property manager page, created by the host under the add-in's title.
    /// </summary>
    public class UserPMPage
    {
        SwAddin513 userAddin;
        PropertyManagerPage2 swPropertyPage;

        public UserPMPage(SwAddin513 addin)
        {
            userAddin = addin;
        }

        public void Show()
        {
            if (swPropertyPage == null)
            {
                int errors = 0;
                swPropertyPage = (PropertyManagerPage2)userAddin.SwApp.CreatePropertyManagerPage(userAddin.cmdTitle, 0, this, ref errors);
            }
            if (swPropertyPage != null)
            {
                swPropertyPage.Show();
            }
        }
    }
}
