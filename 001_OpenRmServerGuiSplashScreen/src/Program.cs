using System;
using System.Windows;

namespace OpenRm.Server.Gui.SplashScreen
{
  /// <summary>
  /// Starts the program with the splash screen window
  /// </summary>
  public static class Program
  {
    [STAThread]
    public static void Main()
    {
      new Application().Run(new SplashScreenView());
    }
  }
}
