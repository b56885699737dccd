using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace WashAndGo.Resources.Styles
{
    [SuppressMessage("ReSharper", "RedundantExtendsListEntry")]
    public partial class RegistrationResources : ResourceDictionary
    {
        public RegistrationResources()
        {
            // Must come after InitializeComponent, because the alias copies a resource that was
            // loaded from XAML.
            InitializeComponent();

            // Only added due to backward compatibility. We changed the used image and this way used dlls don't need to be changed.
            this["RegistrationBoxShotBitmapImage"] = this["WashAndGoBoxShotImage"];
        }
    }
}
