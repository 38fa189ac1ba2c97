// Stand-in for the tool-window library (FormCatalog): it is not part of this source, so each tool
// number gets a plain window titled with the number, created and not shown.
using System.Windows.Forms;

namespace FormCatalog
{
    public static class FormRegistry
    {
        public static object GetOneMethodFormKY(int id, bool unused)
        {
            Form form = new Form();
            form.Text = id.ToString();
            return form;
        }
    }
}
