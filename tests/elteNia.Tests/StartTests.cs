/*
 * Checks that each XAML address used at start exists as a compiled BAML resource in the built
 * executable. Screens loads the exe from the test output folder and lists the keys of its
 * "<name>.g.resources" stream. The theory turns each address into a lowercase .baml key and
 * asserts that the key is present.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Xunit;

namespace elteNia.Tests
{
    /// <summary>
    /// The start on Windows: App.xaml's StartupUri, the tab pages MainWindow.DazzleWindow_Loaded
    /// navigates to and DubPage's chooser frame must each name a screen compiled into the program.
    /// </summary>
    public class StartTests
    {
        private static string[] Screens(string exe)
        {
            Assembly assembly = Assembly.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe));
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream(Path.GetFileNameWithoutExtension(exe) + ".g.resources")))
            {
                return reader.Cast<DictionaryEntry>().Select(e => (string)e.Key).ToArray();
            }
        }

        [Theory]
        [InlineData("elteNia.exe", "MainWindow.xaml pages/DubPage.xaml pages/BatchPage.xaml pages/RealPersonPage.xaml pages/MixPage.xaml pages/VideoPage.xaml pages/WorksPage.xaml pages/DubToolPage.xaml pages/HelpPage.xaml pages/ChooseAuditionPage.xaml")]
        [InlineData("AudioClip.exe", "MainWindow.xaml")]
        public void StartAddressesNameCompiledScreens(string exe, string addresses)
        {
            string[] screens = Screens(exe);
            foreach (string address in addresses.Split(' '))
            {
                // For example, "pages/DubPage.xaml" becomes "pages/dubpage.baml", the lowercase
                // form in which WPF stores resource keys.
                Assert.Contains(Path.ChangeExtension(address, ".baml").ToLowerInvariant(), screens);
            }
        }
    }
}
