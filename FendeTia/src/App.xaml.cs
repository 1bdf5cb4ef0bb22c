/*
 * Sets up the WPF application in two steps. The constructor publishes a taskbar jump list of six
 * web shortcuts. OnStartup then installs an assembly resolver that loads dependencies from
 * resources embedded in the executing assembly. The runtime calls that resolver only after it
 * fails to find an assembly by itself, so libraries packed as ExternalLibraries resources need no
 * separate files on disk. The resolver is attached after the base OnStartup call, so an assembly
 * the runtime cannot find before that point does not reach it.
 */
namespace FendeTia
{
    using System;
    using System.Windows;
    using System.Reflection;
    using System.IO;
    using System.Windows.Shell;
    public partial class App : Application
    {
        public App()
        {
            // Runs from the constructor, before OnStartup.
            CreateJumpTask();
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The handler stays attached for the life of the AppDomain. Each call rebuilds the
            // resource name and reads the stream again.
            AppDomain.CurrentDomain.AssemblyResolve += delegate (object sender, ResolveEventArgs args)
                {
                    Assembly entryAssembly = Assembly.GetEntryAssembly();
                    string resCall = string.Format("{0}.ExternalLibraries.{1}.dll",
                        entryAssembly.EntryPoint.DeclaringType.Namespace,
                        new AssemblyName(args.Name).Name);
                    System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames();
                    try
                    {
                        // The prefix comes from the entry assembly but the resource is read from
                        // the executing assembly, so the lookup matches only when this code lives
                        // in the entry executable.
                        using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(resCall))
                        {
                            // Returning null lets the runtime report its usual failure for
                            // assemblies that are not embedded.
                            if (stream == null) return null;

                            // The stream is copied into one buffer sized from its Length.
                            // Assembly.Load(byte[]) then loads the image from memory, so the
                            // loaded assembly has no file location of its own.
                            var block = new byte[stream.Length];
                            stream.Read(block, 0, block.Length);
                            return Assembly.Load(block);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Any read or load error surfaces as a FileLoadException naming the
                        // resource it tried.
                        throw new FileLoadException("Cannot find embedded resource - " + resCall, exception);
                    }
                };
        }

        /// <summary>
        /// Adds six web shortcuts, all under one custom category. Each ApplicationPath is a URL
        /// handed to the shell. Icons come from the Icon folder under the application base
        /// directory.
        /// </summary>
        private static void CreateJumpTask()
        {
            JumpTask jumpTask = new JumpTask();
            jumpTask.ApplicationPath = "http://www.vendor.example/index.php";
            jumpTask.IconResourcePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Icon//pelravel.ico";
            jumpTask.Title = "PELRAVEL Global";
            jumpTask.Description = "PELRAVEL Global";
            jumpTask.CustomCategory = "PELRAVEL";
            JumpTask jumpTask1 = new JumpTask();
            jumpTask1.ApplicationPath = "http://www.vendor.example/news";
            jumpTask1.IconResourcePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Icon//pelravel.ico";
            jumpTask1.Title = "News";
            jumpTask1.Description = "News";
            jumpTask1.CustomCategory = "PELRAVEL";
            JumpTask jumpTask2 = new JumpTask();
            jumpTask2.ApplicationPath = "https://www.facebook.com/examplevendor?fref=ts ";
            jumpTask2.IconResourcePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Icon//facebook.ico";
            jumpTask2.Title = "Facebook";
            jumpTask2.Description = "Facebook";
            jumpTask2.CustomCategory = "PELRAVEL";
            JumpTask jumpTask3 = new JumpTask();
            jumpTask3.ApplicationPath = "https://www.youtube.com/user/ExampleVendor";
            jumpTask3.IconResourcePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Icon//youtube.ico";
            jumpTask3.Title = "YouTube";
            jumpTask3.Description = "YouTube";
            jumpTask3.CustomCategory = "PELRAVEL";
            JumpTask jumpTask4 = new JumpTask();
            jumpTask4.ApplicationPath = "http://www.vendor.example/support";
            jumpTask4.IconResourcePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Icon//pelravel.ico";
            jumpTask4.Title = "Support";
            jumpTask4.Description = "Support";
            jumpTask4.CustomCategory = "PELRAVEL";
            JumpTask jumpTask5 = new JumpTask();
            jumpTask5.ApplicationPath = "https://register.vendor.example/";
            jumpTask5.IconResourcePath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "Icon//pelravel.ico";
            jumpTask5.Title = "Registration";
            jumpTask5.Description = "Registration";
            jumpTask5.CustomCategory = "PELRAVEL";
            // These two flags keep the shell's built-in Frequent and Recent lists alongside the
            // custom category.
            JumpList jumpList = new JumpList()
            {
                ShowFrequentCategory = true,
                ShowRecentCategory = true
            };
            jumpList.JumpItems.Add(jumpTask);
            jumpList.JumpItems.Add(jumpTask1);
            jumpList.JumpItems.Add(jumpTask2);
            jumpList.JumpItems.Add(jumpTask3);
            jumpList.JumpItems.Add(jumpTask4);
            jumpList.JumpItems.Add(jumpTask5);
            // Apply commits the list to the taskbar; without it the tasks are never shown.
            jumpList.Apply();
        }
    }
}
