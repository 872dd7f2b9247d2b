/*
 * Loads XAML resource dictionaries compiled into this assembly and merges them into WPF elements.
 * It also maps a WPF Key to the character that the current keyboard layout and modifier state
 * would produce, calling user32 functions through P/Invoke. GetCharFromKey works in three steps:
 * it reads the live 256-byte key state, turns the virtual key into a scan code with MapVirtualKey,
 * and then lets ToUnicode translate both into text.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace BradeLia.UI.Extensions
{
  internal static class WPFExtensions
  {
    /// <summary>
    /// The values mirror the Win32 MAPVK codes; only MAPVK_VK_TO_VSC is used here.
    /// </summary>
    public enum MapType : uint { MAPVK_VK_TO_VSC = 0x0, MAPVK_VSC_TO_VK = 0x1, MAPVK_VK_TO_CHAR = 0x02, MAPVK_VSC_TO_VK_EX = 0x03 }

    [DllImport("user32.dll")]
    public static extern int ToUnicode
    (
        uint wVirtKey,          // virtual-key code
        uint wScanCode,         // scan code
        byte[] lpKeyState,      // key-state array
        [Out, MarshalAs(UnmanagedType.LPWStr)]
        StringBuilder pwszBuff, // buffer for translated string
        int cchBuff,            // size of buffer
        uint wFlags             // action
    );

    [DllImport("user32.dll")]
    public static extern bool GetKeyboardState(byte[] lpKeyState);

    [DllImport("user32.dll")]
    public static extern uint MapVirtualKey(uint uCode, MapType uMapType);

    internal static ResourceDictionary GetBradeLiaResourceDictionary()
    {
      string name = Assembly.GetExecutingAssembly().GetName().Name;

      //The main resource dictionary, "BradeLia_ResourceDictionary.xaml", is contained by this project. 
      return Application.LoadComponent(new Uri($"/{name};component/BradeLia_ResourceDictionary.xaml", UriKind.Relative)) as ResourceDictionary;
    }

    internal static ResourceDictionary GetResourceDictionary(string resourceDictionaryName)
    {
      string name = Assembly.GetExecutingAssembly().GetName().Name;

      // The name is given without ".xaml", e.g. "BradeLia_ResourceDictionary" resolves to
      // "/<assembly>;component/BradeLia_ResourceDictionary.xaml".
      return Application.LoadComponent(new Uri($"/{name};component/{resourceDictionaryName}.xaml", UriKind.Relative)) as ResourceDictionary;
    }

    internal static void MergeBradeLiaResourceDictionary(this FrameworkElement element)
    {
      element.MergeResourceDictionary("BradeLia_ResourceDictionary");
    }

    internal static void MergeResourceDictionary(this FrameworkElement element, string resourceDictionaryName)
    {
      var rd = WPFExtensions.GetResourceDictionary(resourceDictionaryName);
      // If the element has no Resources or no merged dictionary list, the loaded dictionary is
      // dropped without any error.
      if (element.Resources?.MergedDictionaries != null)
      {
        element.Resources.MergedDictionaries.Add(rd);
      }
    }

    /// <summary>
    /// Get the actual character being mapped through the keyboard layout
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns>char</returns>
    public static char GetCharFromKey(this Key key)
    {
      char ch = ' ';
      int virtualKey = KeyInterop.VirtualKeyFromKey(key);
      // GetKeyboardState fills one byte per virtual key, so the array must hold 256 entries; this
      // state is what lets Shift or Caps Lock turn Key.A into 'A'.
      byte[] keyboardState = new byte[256];

      GetKeyboardState(keyboardState);

      uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
      // The capacity of 2 is passed as the buffer size, so ToUnicode writes at most two UTF-16
      // units.
      StringBuilder stringBuilder = new StringBuilder(2);

      // ToUnicode returns -1 for a dead key, 0 when the key has no translation, and otherwise the
      // count of characters written. The first two cases keep the default space, and any positive
      // count keeps only the first character.
      switch (ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0U))
      {
        case -1:
          break;

        case 0:
          break;

        case 1:
          ch = stringBuilder[0];
          break;

        default:
          ch = stringBuilder[0];
          break;
      }
      return ch;
    }
  }
}
