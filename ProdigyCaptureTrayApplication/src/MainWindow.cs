using System.Windows;

namespace ProdigyCaptureTrayApplication;

/// <summary>
/// The tray application's window; its content binds to ProdigyCaptureTrayViewModel.
/// </summary>
public class MainWindow : Window
{
}
