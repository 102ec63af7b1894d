using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace LaunchFramework
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] arg)
        {
            string fileName = "";
            string arguments = "";

            // With no arguments nothing runs and the registry is untouched.
            if (arg.Length > 0)
            {
                int idx = 0;
                foreach (string s in arg)
                {
                    //first arg is the command to launch
                    if (idx == 0)
                        fileName = arg[0];

                    //arragnge rest args into one string, quoting those with spaces
                    else
                        arguments += (s.Contains(" ") ? "\"" + s + s.Substring(s.TrimEnd('\\').Length) + "\"" : s) + " ";
                    ++idx;

                }

                //determine is file exists
                if (File.Exists(Application.StartupPath + "\\" + fileName))
                {
                    //launch main program
                    Process myProcess = new Process();
                    myProcess.StartInfo.FileName = Application.StartupPath + "\\" + fileName; 
                    // Trim drops the trailing space left by the join, so {"setup.exe", "/q",
                    // "/norestart"} gives "/q /norestart".
                    myProcess.StartInfo.Arguments = arguments.Trim();
                    myProcess.Start();
                    // Waiting holds back the registry write until the program has finished.
                    myProcess.WaitForExit();
                }

                try
                {
                    //overwrite the run once value so this program doesn't 
                    //fire again after a restart or logoff (which may
                    //occur right after a service pack installed)
                    RegistryKey regKey = Registry.LocalMachine;
                    // OpenSubKey returns null if the key is absent, and any exception while
                    // opening or writing is swallowed, so the helper still exits quietly.
                    regKey = regKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce", true);
                    if (regKey != null)
                        regKey.SetValue("NetFramework", "reboot check", RegistryValueKind.String);

                }
                catch (Exception)
                {
                }


            }


        }
    } //end class
}
