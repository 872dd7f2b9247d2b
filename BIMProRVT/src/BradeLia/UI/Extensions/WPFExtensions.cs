using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;
using BradeLia.Logging;
using BradeLia.Net.Extensions.System_Classes;
using Application = System.Windows.Application;
using FlowDirection = System.Windows.FlowDirection;
using Key = System.Windows.Input.Key;
using KeyInterop = System.Windows.Input.KeyInterop;
using MessageBox = System.Windows.MessageBox;
using ResourceDictionary = System.Windows.ResourceDictionary;

namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// Encapsulates some WPF extension methods.
    /// </summary>
    internal static class WPFExtensions
    {
        internal static ResourceDictionary GetBradeLiaResourceDictionary() => GetResourceDictionary("BradeLia_ResourceDictionary");

        /// <summary>
        /// Loads a XAML dictionary from this assembly with a pack URI of the form
        /// "/Assembly;component/Name.xaml".
        /// </summary>
        internal static ResourceDictionary GetResourceDictionary(string resourceDictionaryName)
        {
            string name = Assembly.GetExecutingAssembly().GetName().Name;

            return Application.LoadComponent(
                new Uri("/" + name + ";component/" + resourceDictionaryName + ".xaml", UriKind.Relative))
                as ResourceDictionary;
        }

        /// <summary>
        /// Subscribes the handler to the descriptor's value changes on the element, drops it when
        /// the element is unloaded and takes it up again when it is loaded, so the descriptor does
        /// not keep an unloaded element alive. A null descriptor subscribes nothing.
        /// </summary>
        internal static void AddValueChangedWhileLoaded(this FrameworkElement element, System.ComponentModel.DependencyPropertyDescriptor descriptor, EventHandler handler)
        {
            if (descriptor == null)
            {
                return;
            }

            descriptor.AddValueChanged(element, handler);
            element.Loaded += (s, e) =>
            {
                descriptor.RemoveValueChanged(element, handler);
                descriptor.AddValueChanged(element, handler);
            };
            element.Unloaded += (s, e) => descriptor.RemoveValueChanged(element, handler);
        }

        internal static void MergeBradeLiaResourceDictionary(this FrameworkElement element)
        {
            element.MergeResourceDictionary("BradeLia_ResourceDictionary");
        }

        internal static void MergeResourceDictionary(this FrameworkElement element, string resourceDictionaryName)
        {

            ResourceDictionary mergedResourceDictionary = WPFExtensions.GetResourceDictionary(resourceDictionaryName);

            // When the element has no resources or merged dictionaries, nothing is merged and no
            // error is raised.
            element.Resources?.MergedDictionaries?.Add(mergedResourceDictionary);
        }

        [DllImport("user32.dll")]
        public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs (UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags);

        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0x0,
            MAPVK_VSC_TO_VK = 0x1,
            MAPVK_VK_TO_CHAR = 0x2,
            MAPVK_VSC_TO_VK_EX = 0x3,
        }

        /// <summary>
        /// find char value from a Key enum through the user32.dll Keyboard state
        /// This method is language rendering independant, 
        /// so is very useful to handle the Numerical keypad characters independantly from the language sensitive solution.
        /// It solely depends on the current rendering of the virtual key.
        /// </summary>
        /// <param name="key"></param>
        /// <returns>a char that represents the key, or a simple space char if key is not recognized or if key pressed is a control character.</returns>
        public static char GetCharFromKey(this Key key)
        {
            char ch = ' ';

            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            // GetKeyboardState always fills 256 bytes, one per virtual key.
            byte[] keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
            // The buffer holds two characters; ToUnicode can write more than one, but only the
            // first is used.
            StringBuilder stringBuilder = new StringBuilder(2);

            int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
            switch (result)
            {
                // A negative result is a dead key and zero means no translation, so both keep the
                // space.
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
                default:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
            }

            return ch;
        }
    }
}
