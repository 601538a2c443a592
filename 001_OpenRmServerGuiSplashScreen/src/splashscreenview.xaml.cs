using System.Windows;

namespace OpenRm.Server.Gui.SplashScreen
{
  /// <summary>
  /// Interaction logic for SplashScreenView.xaml
  /// </summary>
  public partial class SplashScreenView : Window
  {
    public SplashScreenView()
    {
      // Loads the XAML layout, creating btnCancel and btnLogin; must run before using them.
      InitializeComponent();
    }
  }
}
