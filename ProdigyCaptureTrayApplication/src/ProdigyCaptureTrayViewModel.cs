/*
 * Acts as the root view model of the capture tray. It loads persisted settings, builds the capture
 * view model around them and exposes commands that show or close the main window, drive the link
 * and capture steps, and exit. Settings come from Configuration.xml under appPath and are written
 * back there on exit, so the XmlSerializer shape of SettingsViewModel is the file format. The
 * commands read Capture's link and capturing flags in their CanExecute checks, which the window
 * re-queries through DelegateCommand.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Xml.Serialization;
using System.Windows.Threading;
using System.IO;
using System.Linq.Expressions;
using System.ServiceModel;
using USBCaptureService;
using ProdigyCaptureTrayApplication.ViewModel;
using ProdigyFramework.ComponentModel;

namespace ProdigyCaptureTrayApplication.ViewModel
{    
    public class ProdigyCaptureTrayViewModel : ViewModelBase
    {
        SettingsViewModel settings;
        CaptureViewModel capture;
        /// <summary>
        /// This bound flag is set to true by ShowTransferWindowCommand.
        /// </summary>
        bool showTranferWindow = false;
        // PRODIGY_TRAY_APPDATA names another folder for the configuration file.
        String appPath = Environment.GetEnvironmentVariable("PRODIGY_TRAY_APPDATA") ?? "C:\\Example_Vendor\\Tray_App\\AppData";
        public ProdigyCaptureTrayViewModel()
        {
            // A default settings object is created first, so a missing configuration file still
            // leaves valid settings. LoadConfiguration must run before CaptureViewModel is built,
            // because the capture model is handed whichever instance the field holds at that
            // moment.
            settings = new SettingsViewModel();
            LoadConfiguration();
            capture = new CaptureViewModel(settings);
            capture.Message = "Application Started";
        }     

        public bool ShowTranferWindow
        {
            get
            {
                return showTranferWindow;
            }
            set
            {
                showTranferWindow = value;
                NotifyPropertyChanged(()=> this.ShowTranferWindow);
            }
        }

        public CaptureViewModel Capture
        {
            get
            {
                return capture;
            }
            set
            {
                capture = value;
                NotifyPropertyChanged(()=> this.Capture);
            }
        }

        public SettingsViewModel Settings
        {
            get
            {
                return settings;
            }

            private set
            {
                settings = value;
                NotifyPropertyChanged("Settings");
            }
        }      
            
        /// <summary>
        /// Each read of a command property builds a new DelegateCommand. Their checks therefore
        /// read the current window and capture values whenever they are evaluated.
        /// </summary>
        public ICommand ShowWindowCommand
        {
            get
            {
                // This command is enabled only while no main window exists. The new window gets
                // this view model as its DataContext, so its bindings reach the same commands and
                // Capture.
                return new DelegateCommand
                {
                    CanExecuteFunc = () => Application.Current.MainWindow == null,
                    CommandAction =() =>
                    {
                        Application.Current.MainWindow = new MainWindow();
                        Application.Current.MainWindow.DataContext = this;
                        Application.Current.MainWindow.Show();
                    }
                };
            }
        }

        public ICommand HideWindowCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction =() =>
                    {
                        Application.Current.MainWindow.Close();
                    },
                    CanExecuteFunc = () => Application.Current.MainWindow != null
                };
            }
        }

        public ICommand EstablishLinkCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction =() =>
                    {
                        Capture.EstablishLink();                          
                    },
                    CanExecuteFunc = () => (!Capture.IsLinkEstablised)
                };
            }
        }

        public ICommand StartCaptureCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction =() =>
                    {
                        Capture.StartCapture();
                    },
                    CanExecuteFunc = () => (!Capture.IsCapturing && Capture.IsLinkEstablised)
                };
            }
        }

        public ICommand StopCaptureCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction =()=>
                    {
                        Capture.StopCapture();
                    },
                    CanExecuteFunc = () => Capture.IsCapturing
                };
            }
        }
       
        public ICommand ShowTransferWindowCommand
        {
            get
            {
                return new DelegateCommand
                {
                    CommandAction =() =>
                    {
                        ShowTranferWindow = true;

                    },
                    CanExecuteFunc = () => Capture.IsCapturing
                };
            }
        }

        public ICommand ExitApplicationCommand
        {
            get
            {
                // Exit has no CanExecuteFunc, so it is always enabled. Settings are saved before
                // Capture is disposed and the application shuts down.
                return new DelegateCommand {
                    CommandAction =() =>
                    {
                      SaveConfiguration();  
                    Capture.Dispose();

                        if (Application.Current != null)
                        {
                            Application.Current.Shutdown();
                        }
                    }
                };
            }
        }

        void LoadConfiguration()
        {
            String configFile = Path.Combine(appPath, "Configuration.xml");
            // If the file is absent, the default settings from the constructor stay in place.
            if (File.Exists(configFile) == true)
            {
                // Deserializing creates a new SettingsViewModel instead of filling the existing
                // one, which is why the field is reassigned.
                var serializer = new XmlSerializer(typeof(SettingsViewModel));
                TextReader reader = new StreamReader(configFile);
                settings = (SettingsViewModel)serializer.Deserialize(reader);   
                reader.Close();
            }
        }

        /// <summary>
        /// Writes the settings to Configuration.xml in appPath, which LoadConfiguration reads at start.
        /// </summary>
        internal void SaveConfiguration()
        {
            String configFile = Path.Combine(appPath, "Configuration.xml");
            // CreateDirectory creates the folder only when it is missing, so the first save works.
            // The StreamWriter then overwrites any earlier file.
            Directory.CreateDirectory(appPath);
            {
                var serializer = new XmlSerializer(typeof(SettingsViewModel));
                TextWriter writer = new StreamWriter(configFile);
                serializer.Serialize(writer, settings);
                writer.Close();
            }
        }  
    }

  
}
