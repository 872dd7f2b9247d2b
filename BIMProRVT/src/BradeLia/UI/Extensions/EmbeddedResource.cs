/*
 * Loads images and other binary resources embedded in assemblies, and wraps each one's bytes in
 * views that are built only when first read. GetResourceByName puts the product's resources folder
 * in front of a short name. It finds the resources assembly through getResourcesAssembly and reads
 * the plain resource. When only a ".encrypted" copy exists, it reads that copy through
 * DecryptStream instead. Results go into a static cache keyed by the full name, so every icon
 * property naming the same file returns the same instance, with its bitmaps and handle built once.
 * GetReportBytes is a separate, uncached path that reads report bytes from another fixed assembly.
 */
using BradeLia.Common;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using Image = System.Windows.Controls.Image;

namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// Holds one embedded resource as a byte array plus the manifest name it was looked up under.
    /// The Bitmap, BitmapImage and IntPtr views over those bytes are created on first read and then
    /// kept by the instance. Because GetResourceByName hands out cached instances, that conversion
    /// happens once for every caller sharing the same file.
    /// </summary>
    public class EmbeddedResource
    {
        /// <summary>
        /// Reads the whole stream into a new array sized from stream.Length. The stream must
        /// therefore support Length, and the cast to int limits the size to int.MaxValue bytes. The
        /// caller keeps ownership of the stream and disposes it after this returns, as the using
        /// blocks in GetResourceByName do.
        /// </summary>
        public EmbeddedResource(string name, Stream stream)
        {
            this.Name = name;
            this.ByteArray = new byte[stream.Length];
            // The offset of zero and a count of the full length assume the stream starts at
            // position zero, which is where a freshly opened manifest stream stands.
            stream.Read(this.ByteArray, 0, (int)stream.Length);
        }
        /// <summary>
        /// Takes an array that is already filled, such as the plaintext returned by DecryptStream,
        /// and stores that reference as given. Later changes to the caller's array therefore show
        /// through ByteArray and through any view not yet built.
        /// </summary>
        public EmbeddedResource(byte[] byteArray, string name)
        {
            this.ByteArray = byteArray;
            this.Name = name;
        }

        /// <summary>
        /// Set only by the constructors. The Bitmap and BitmapImage getters convert these bytes the
        /// first time they are read, so changing the array's contents afterwards leaves an already
        /// cached view stale.
        /// </summary>
        public byte[] ByteArray { get; private set; }

        /// <summary>
        /// The full manifest name, in the prefixed form built by GetResourceByName. Even when the
        /// bytes came from the encrypted copy, this name carries no ".encrypted" suffix.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Reads a report file's bytes from a fixed assembly, looking the file up under that
        /// assembly's name followed by ".Reporting." and fileName. A missing resource is logged and
        /// yields null. Nothing is cached, so each call reloads and copies the bytes again.
        /// Assembly.Load throws when the named assembly cannot be found, and this method does not
        /// catch that exception.
        /// </summary>
        public static byte[]GetReportBytes(string fileName)
        {
            // Stays null unless the resource is found, so null is the only failure signal a caller
            // receives for a missing report.
            byte[] retVal = null;

            //this will automatically load the BradeLia TDLayout Report Resource
            System.Reflection.Assembly assembly = System.Reflection.Assembly.Load(new System.Reflection.AssemblyName("Calrerel.Electrical.Revit"));
            // Manifest names join folders with dots, so a fileName of "Sub.A" addresses file A
            // inside a Sub folder below Reporting. A bare "A" addresses A at the Reporting level.
            using (var stream = assembly.GetManifestResourceStream("Calrerel.Electrical.Revit.Reporting." + fileName))
            {
                // GetManifestResourceStream returns null rather than throwing when no resource has
                // that name. The using statement accepts a null stream and then has nothing to
                // dispose.
                if (stream != null)
                {
                    retVal = new byte[stream.Length];
                    stream.Read(retVal, 0, (int)stream.Length);
                }
                else
                {
                    Log.Instance.Error("Failed to load resource: " + fileName);
                }
            }

            return retVal;
        }
        /// <summary>
        /// Cache for the GDI+ view. It stays null until a conversion succeeds, so a failed
        /// conversion is attempted again on every read.
        /// </summary>
        System.Drawing.Bitmap _bitmap = null;
        /// <summary>
        /// Converts ByteArray through the AsBitmap extension on first read and returns the same
        /// object on later reads. Any exception is logged and turned into null, leaving _bitmap
        /// unset. IntPtr reads this property, so a failure here also makes IntPtr return
        /// IntPtr.Zero.
        /// </summary>
        public System.Drawing.Bitmap Bitmap
        {
            get
            {
                try
                {
                    if (_bitmap == null)
                    {
                        _bitmap = ByteArray.AsBitmap();
                    }

                    return _bitmap;
                }
                catch (Exception trap)
                {
                    Log.Instance.Error(trap);
                    return null;
                }
            }
        }
        /// <summary>
        /// IntPtr.Zero marks a handle that has not been created yet. The IntPtr getter replaces it
        /// on its first successful read.
        /// </summary>
        private System.IntPtr _intPtr = System.IntPtr.Zero;
        /// <summary>
        /// Cache for the WPF view, filled independently of _bitmap. Reading one view never builds
        /// the other, so a caller that only needs BitmapImage pays no GDI+ conversion.
        /// </summary>
        BitmapImage _bitmapImage = null;
        /// <summary>
        /// Follows the same pattern as Bitmap but goes through AsBitmapImage and produces the WPF
        /// image type. An exception is logged and returns null, and the cache stays empty so the
        /// next read tries again.
        /// </summary>
        public System.Windows.Media.Imaging.BitmapImage BitmapImage
        {
            get
            {
                try
                {
                    if (_bitmapImage == null)
                    {
                        _bitmapImage = ByteArray.AsBitmapImage();
                    }

                    return _bitmapImage;
                }
                catch (Exception trap)
                {
                    Log.Instance.Error(trap);
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns a GDI bitmap handle made from the Bitmap view. If Bitmap is null, the GetHbitmap
        /// call throws; the exception is logged and IntPtr.Zero comes back. Because _intPtr is
        /// still Zero in that case, the next read retries. Every caller sharing a cached instance
        /// receives the same handle value.
        /// </summary>
        public System.IntPtr IntPtr
        {
            get
            {
                try
                {
                    if (_intPtr == System.IntPtr.Zero)
                    {
                        // GetHbitmap creates a new GDI bitmap on each call. Storing the result
                        // here means this instance creates one handle, not one per read.
                        _intPtr = Bitmap.GetHbitmap();
                    }

                    return _intPtr;
                }
                catch (Exception trap)
                {
                    Log.Instance.Error(trap);
                    return System.IntPtr.Zero;
                }
            }
        }
        #region Encryption/Decryption

        /// <summary>
        /// Supplies the password from which DecryptStream derives its AES key and IV. It must equal
        /// the password the ".encrypted" resources were produced with. Otherwise their decryption
        /// fails inside the try block of GetResourceByName and the resource comes back as null.
        /// </summary>
        private static string GetEncryptionPassword()
        {
            return "<RESOURCE_ENCRYPTION_PASSWORD>";
        }

        #endregion

        #region Items

        /// <summary>
        /// Process-wide cache keyed by the full prefixed name. Only successful loads are stored, so
        /// a missing name is searched for and logged again on every request. Entries are never
        /// removed.
        /// </summary>
        private static Dictionary<string, EmbeddedResource> CachedResources = new Dictionary<string, EmbeddedResource>();
        /// <summary>
        /// Manifest names of the resources assembly, captured by the first call that finds that
        /// assembly and reused afterwards. HashSet's default comparer makes the Contains checks
        /// below exact and case-sensitive.
        /// </summary>
        private static HashSet<string> _embeddedResourceNames = null;
        /// <summary>
        /// Evaluated once, when the type initialises; for a resources assembly named "Res" it
        /// becomes "Res.Resources.". If the application product or its ResourcesAssemblyName is
        /// null at that moment, the folder stays null for the rest of the process. Every
        /// GetResourceByName call then returns null, even if the product is set later.
        /// </summary>
        static string ResourcesFolder = (BradeLiaProducts.ApplicationProduct?.ResourcesAssemblyName == null) ? null : BradeLiaProducts.ApplicationProduct.ResourcesAssemblyName + "." + "Resources" + ".";

        /// <summary>
        /// Sub-folder prefixes inside the Resources folder. Embedded resource names separate
        /// folders with dots, so the properties below join these constants to a file name with ".".
        /// </summary>
        private const string resourceSubFolder_BrateRio = "BrateRio";
        private const string resourceSubFolder_SettingsImages = "SettingsImages";
        private const string resourceSubFolder_HangersRender = "HangersRender";
        private const string resourceSubFolder_DirectShapeHangers = "SettingsImages" + "." + "DirectShapeHangers";
        /// <summary>
        /// Resolves a short or fully prefixed name to a cached EmbeddedResource, or to null. The
        /// steps are: reject null, require a folder and an assembly, build the name set once,
        /// answer from the cache, then load the plain or the ".encrypted" resource and cache it.
        /// Failures inside are logged and returned as null rather than thrown, so the icon
        /// properties and their callers must handle null.
        /// </summary>
        public static EmbeddedResource GetResourceByName(string resourceName)
        {

            // Remains null until a load succeeds. The early exits below either return it unchanged
            // or return null directly.
            EmbeddedResource retVal = null;
            // A null name is thrown and caught at once so that the error reaches the log through
            // the same exception overload used for other failures. The method still returns null
            // instead of throwing.
            if (resourceName == null)
            {
                try
                {
                    throw new Exception("Cannot grab a null embedded resource.");
                }
                catch (Exception trap)
                {
                    Log.Instance.Error(trap);
                }

                return retVal;
            }

            try
            {

                // A null folder means no resources assembly name was known when the type
                // initialised. This exit returns null without logging anything.
                if (ResourcesFolder == null)
                {
                    return null;
                }

                // ToString on a string returns the same text, so rfolder is just the prefix, for
                // example "Res.Resources.".
                string rfolder = ResourcesFolder.ToString();

                //this automatically formats the resource name for us 
                var formattedResourceName = resourceName.StartsWith(rfolder) ? resourceName : rfolder + resourceName;

                // Runs on every call, before the cache check, so even an answer that comes from
                // the cache first scans the loaded assemblies. A null result is logged below and
                // returned as null.
                var assm = getResourcesAssembly();
                if (assm == null)
                {
                    // The message uses the configured name, so the log shows which assembly could
                    // be neither found nor loaded.
                    Log.Instance.Error("Resources assembly not found: " + BradeLiaProducts.ApplicationProduct.ResourcesAssemblyName);
                    return null;
                }
                // Filled only once, from whichever assembly the first call obtained. Later calls
                // reuse this set even if getResourcesAssembly would return a different assembly by
                // then.
                if (_embeddedResourceNames == null)
                {
                    // Entries look like "Res.Resources.Help_32.png" or, for an encrypted copy,
                    // "Res.Resources.Help_32.png.encrypted". Both forms are checked against this
                    // one set.
                    _embeddedResourceNames = new HashSet<string>(assm.GetManifestResourceNames());
                }

                //try from cache first

                if (CachedResources.ContainsKey(formattedResourceName))
                {
                    // Returns the same instance as before, so any Bitmap, BitmapImage or handle it
                    // already built is shared with every earlier caller.
                    return CachedResources[formattedResourceName];
                }

                //check to see if encrypted version exists
                var bUseEncrypted = false;

                // The encrypted copy is chosen only when the plain name is absent and
                // "<name>.encrypted" is present; if both exist, the plain one wins. If neither
                // exists, the plain branch runs and logs the failure. For example,
                // "Res.Resources.Logo.png" missing but "Res.Resources.Logo.png.encrypted" listed
                // selects decryption.
                if(!_embeddedResourceNames.Contains(formattedResourceName) && _embeddedResourceNames.Contains(formattedResourceName + ".encrypted"))
                    {
                        bUseEncrypted = true;
                    }

                //load the resource
                if (bUseEncrypted)
                {
                    // The stream is opened under the suffixed name, while the result is created
                    // and cached under the plain name.
                    using (var stream = assm.GetManifestResourceStream(formattedResourceName + ".encrypted"))
                    {
                        // A null stream here means the name was listed but could not be opened.
                        // That case is logged, and null is returned without caching.
                        if (stream != null)
                        {
                            // The decrypted bytes are stored under the plain name, so later
                            // lookups hit the cache and never decrypt this resource again.
                            retVal = new EmbeddedResource(DecryptStream(stream), formattedResourceName);
                            CachedResources[formattedResourceName] = retVal;
                        }
                        else
                        {
                            Log.Instance.Error("Failed to load resource: " + formattedResourceName + ".encrypted");
                        }
                    }
                }
                else//load unencrypted
                {
                    // The constructor copies the stream's bytes before the using block disposes
                    // the stream, so the cached object does not depend on the stream.
                    using (var stream = assm.GetManifestResourceStream(formattedResourceName))
                    {
                        if(stream != null)
                        {
                            retVal = new EmbeddedResource(formattedResourceName, stream);
                            // Stored under the same key the cache check above reads, so the next
                            // request for this name skips the manifest read.
                            CachedResources[formattedResourceName] = retVal;
                        }
                        else
                        {
                            // Also reached when neither the plain nor the encrypted name is
                            // listed, because the encrypted branch requires the encrypted name to
                            // be present.
                            Log.Instance.Error("Failed to load resource: " + formattedResourceName);
                        }
                    }
                }
                
            }
            catch (Exception trap)
            {
                // Any exception from the assembly lookup, the name listing, reading or decryption
                // ends up here. It is logged, null is returned and nothing is cached, so the next
                // request retries the whole load.
                Log.Instance.Error(trap);
                retVal = null;
            }
            return retVal;
        }

        /// <summary>
        /// The assembly that carries the images: the product's resources assembly
        /// (BradeLiaProduct.ResourcesAssemblyName, e.g. "BIM_Resources_5_2"), whether already loaded or
        /// loadable by name; when it cannot be found, this assembly, which may embed the same
        /// "&lt;name&gt;.Resources.*" names itself. Null when neither holds any such resource.
        /// </summary>
        private static System.Reflection.Assembly getResourcesAssembly()
        {
            // With no configured name there is no resources assembly at all. This returns null
            // before touching the AppDomain, and GetResourceByName logs that as a missing
            // assembly.
            var name = BradeLiaProducts.ApplicationProduct?.ResourcesAssemblyName;
            if (string.IsNullOrEmpty(name))
                return null;
            // An assembly that is already loaded is preferred and matched by simple name, ignoring
            // case. Whatever version is already in the AppDomain is therefore accepted without a
            // new load.
            var loaded = AppDomain.CurrentDomain.GetAssemblies()
                .FirstOrDefault(a => string.Equals(a.GetName().Name, name, StringComparison.OrdinalIgnoreCase));
            if (loaded != null)
                return loaded;
            try
            {
                // Loads by simple name through the runtime's normal probing. Only the three
                // load-failure exception types handled below are caught; any other exception
                // propagates to the catch block in GetResourceByName.
                return System.Reflection.Assembly.Load(new System.Reflection.AssemblyName(name));
            }
            catch (Exception ex) when (ex is FileNotFoundException || ex is FileLoadException || ex is BadImageFormatException)
            {
                // The prefix test here is ordinal and case-sensitive, unlike the case-insensitive
                // name match above. For the name "Res", a resource "Res.Resources.Help_32.png"
                // qualifies this assembly, but "res.Resources.Help_32.png" does not.
                var own = typeof(EmbeddedResource).Assembly;
                return own.GetManifestResourceNames().Any(n => n.StartsWith(name + ".Resources.", StringComparison.Ordinal)) ? own : null;
            }
        }

        #region Decryption

        /// <summary>
        /// Returns the plaintext of an AES-encrypted stream. The whole stream is read into memory,
        /// the key and IV are derived from the password, and the ciphertext is pushed through a
        /// decrypting CryptoStream into a MemoryStream whose contents are returned. Any
        /// cryptographic exception propagates to GetResourceByName, which logs it and returns null.
        /// </summary>
        private static byte[] DecryptStream(Stream stream)
        {

            // The ciphertext is buffered whole, so while decrypting, both the ciphertext array and
            // the plaintext in the MemoryStream are held at once.
            byte[] bytes = new byte[stream.Length];
            //Read the bytes from the stream.
            stream.Read(bytes, 0, (int)stream.Length);

            // PasswordDeriveBytes with this password and this fixed salt yields the same byte
            // sequence on every call. The key and IV taken below are therefore constant, and they
            // must match the pair used to encrypt the resources.
            var passwordDB = new System.Security.Cryptography.PasswordDeriveBytes(GetEncryptionPassword(), new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 });

            //write the decrypted byte[] to a new MemoryStream
            using (MemoryStream ms = new MemoryStream())
            {
                // AesManaged defaults to a 256-bit key, a 128-bit block, CBC mode and PKCS7
                // padding. The encrypted resources must have been produced with these same
                // settings.
                System.Security.Cryptography.Aes aesAlg = new System.Security.Cryptography.AesManaged();

                // Order matters: each GetBytes call continues the same derived sequence. The key
                // takes the first 32 bytes (256 / 8) and the IV the next 16 (128 / 8). Swapping
                // these two lines, or calling GetBytes anywhere first, would change both values.
                aesAlg.Key = passwordDB.GetBytes(aesAlg.KeySize / 8);
                aesAlg.IV = passwordDB.GetBytes(aesAlg.BlockSize / 8);
                // In Write mode, ciphertext written into cs comes out decrypted into ms.
                System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, aesAlg.CreateDecryptor(), System.Security.Cryptography.CryptoStreamMode.Write);
                cs.Write(bytes, 0, bytes.Length);
                // Close flushes the final block into ms and strips its padding; reading ms before
                // this point would miss the last block. Closing the CryptoStream also closes ms,
                // but ToArray still works on a closed MemoryStream.
                cs.Close();

                // With PKCS7 padding removed, 48 ciphertext bytes yield between 32 and 47
                // plaintext bytes, since each message carries 1 to 16 padding bytes.
                return ms.ToArray();

            }
        }

        #endregion

        /// <summary>
        /// Each icon property calls GetResourceByName on every read. After the first successful
        /// load that call is a cache hit. A missing file is searched for and logged again each
        /// time, and the getter returns null rather than throwing.
        /// </summary>
        public static EmbeddedResource BIMPro_Icon { get { return GetResourceByName("BIMPro_Icon.png"); } }
        public static EmbeddedResource BrateRio_Icon { get { return GetResourceByName("BrateRio_Icon.png"); } }
        /// <summary>
        /// Most commands come as pairs: one file and a second whose name ends in "_Dark". Each is a
        /// separate resource and cache entry, and choosing between them is left to the caller.
        /// </summary>
        public static EmbeddedResource Help_32_Dark { get { return GetResourceByName("Help_32_Dark.png"); } }
        public static EmbeddedResource Help_32 { get { return GetResourceByName("Help_32.png"); } }
        public static EmbeddedResource Update_32_Dark { get { return GetResourceByName("Update_32_Dark.png"); } }
        public static EmbeddedResource Update_32 { get { return GetResourceByName("Update_32.png"); } }
        public static EmbeddedResource Randoms_32_Dark { get { return GetResourceByName("Randoms_32_Dark.png"); } }
        public static EmbeddedResource Randoms_32 { get { return GetResourceByName("Randoms_32.png"); } }
        public static EmbeddedResource AlignBranch_32_Dark { get { return GetResourceByName("AlignBranch_32_Dark.png"); } }
        public static EmbeddedResource AlignBranch_32 { get { return GetResourceByName("AlignBranch_32.png"); } }
        public static EmbeddedResource AutoJoint_32_Dark { get { return GetResourceByName("AutoJoint_32_Dark.png"); } }
        public static EmbeddedResource AutoJoint_32 { get { return GetResourceByName("AutoJoint_32.png"); } }
        public static EmbeddedResource AutoSpool_32_Dark { get { return GetResourceByName("AutoSpool_32_Dark.png"); } }
        public static EmbeddedResource AutoSpool_32 { get { return GetResourceByName("AutoSpool_32.png"); } }
        public static EmbeddedResource BreakConnections_32_Dark { get { return GetResourceByName("BreakConnections_32_Dark.png"); } }
        public static EmbeddedResource BreakConnections_32 { get { return GetResourceByName("BreakConnections_32.png"); } }
        public static EmbeddedResource BreakSpool_32_Dark { get { return GetResourceByName("BreakSpool_32_Dark.png"); } }
        public static EmbeddedResource BreakSpool_32 { get { return GetResourceByName("BreakSpool_32.png"); } }
        public static EmbeddedResource Classification_32_Dark { get { return GetResourceByName("Classification_32_Dark.png"); } }
        public static EmbeddedResource Classification_32 { get { return GetResourceByName("Classification_32.png"); } }
        public static EmbeddedResource Color_32_Dark { get { return GetResourceByName("Color_32_Dark.png"); } }
        public static EmbeddedResource Color_32 { get { return GetResourceByName("Color_32.png"); } }
        public static EmbeddedResource ColumnMapper_32_Dark { get { return GetResourceByName("ColumnMapper_32_Dark.png"); } }
        public static EmbeddedResource ColumnMapper_32 { get { return GetResourceByName("ColumnMapper_32.png"); } }
        public static EmbeddedResource ContactBradeLia_32_Dark { get { return GetResourceByName("ContactBradeLia_32_Dark.png"); } }
        public static EmbeddedResource ContactBradeLia_32 { get { return GetResourceByName("ContactBradeLia_32.png"); } }
        public static EmbeddedResource ConvertPoints_32_Dark { get { return GetResourceByName("ConvertPoints_32_Dark.png"); } }
        public static EmbeddedResource ConvertPoints_32 { get { return GetResourceByName("ConvertPoints_32.png"); } }
        public static EmbeddedResource ConvertSpools_32_Dark { get { return GetResourceByName("ConvertSpools_32_Dark.png"); } }
        public static EmbeddedResource ConvertSpools_32 { get { return GetResourceByName("ConvertSpools_32.png"); } }
        public static EmbeddedResource DivideSpools_32_Dark { get { return GetResourceByName("DivideSpools_32_Dark.png"); } }
        public static EmbeddedResource DivideSpools_32 { get { return GetResourceByName("DivideSpools_32.png"); } }
        public static EmbeddedResource CreateSpool_32_Dark { get { return GetResourceByName("CreateSpool_32_Dark.png"); } }
        public static EmbeddedResource CreateSpool_32 { get { return GetResourceByName("CreateSpool_32.png"); } }
        public static EmbeddedResource ExportMAJ_32_Dark { get { return GetResourceByName("ExportMAJ_32_Dark.png"); } }
        public static EmbeddedResource ExportMAJ_32 { get { return GetResourceByName("ExportMAJ_32.png"); } }
        public static EmbeddedResource ExportPCF_32_Dark { get { return GetResourceByName("ExportPCF_32_Dark.png"); } }
        public static EmbeddedResource ExportPCF_32 { get { return GetResourceByName("ExportPCF_32.png"); } }
        public static EmbeddedResource FabricationProperties_32_Dark { get { return GetResourceByName("FabricationProperties_32_Dark.png"); } }
        public static EmbeddedResource FabricationProperties_32 { get { return GetResourceByName("FabricationProperties_32.png"); } }
        public static EmbeddedResource FeedbackLike_32_Dark { get { return GetResourceByName("FeedbackLike_32_Dark.png"); } }
        public static EmbeddedResource FeedbackLike_32 { get { return GetResourceByName("FeedbackLike_32.png"); } }
        /// <summary>
        /// These property names differ from the files they load: both read files whose names start
        /// with "NewFixConnections". Renaming a property therefore does not change which resource
        /// is read.
        /// </summary>
        public static EmbeddedResource FixConnections_32_Dark { get { return GetResourceByName("NewFixConnections_32_Dark.png"); } }
        public static EmbeddedResource FixConnections_32 { get { return GetResourceByName("NewFixConnections_32.png"); } }
        public static EmbeddedResource HangerReporting_32_Dark { get { return GetResourceByName("HangerReporting_32_Dark.png"); } }
        public static EmbeddedResource HangerReporting_32 { get { return GetResourceByName("HangerReporting_32.png"); } }
        /// <summary>
        /// These files use "IsSpooled32" with no underscore before the size, unlike most icons.
        /// Each string must match the manifest name exactly, because the name lookups are exact and
        /// case-sensitive.
        /// </summary>
        public static EmbeddedResource IsSpooled32_Dark { get { return GetResourceByName("IsSpooled32_Dark.png"); } }
        /// <summary>
        /// Variation files are extra resources alongside the base image. IsSpooled32, its
        /// _Variation form and both dark forms are each loaded and cached independently.
        /// </summary>
        public static EmbeddedResource IsSpooled32_Dark_Variation { get { return GetResourceByName("IsSpooled32_Dark_Variation.png"); } }
        public static EmbeddedResource IsSpooled32 { get { return GetResourceByName("IsSpooled32.png"); } }
        public static EmbeddedResource IsSpooled32_Variation { get { return GetResourceByName("IsSpooled32_Variation.png"); } }
        public static EmbeddedResource ItemNumber_32_Dark { get { return GetResourceByName("ItemNumber_32_Dark.png"); } }
        public static EmbeddedResource ItemNumber_32 { get { return GetResourceByName("ItemNumber_32.png"); } }
        public static EmbeddedResource Jobs_32_Dark { get { return GetResourceByName("Jobs_32_Dark.png"); } }
        public static EmbeddedResource Jobs_32 { get { return GetResourceByName("Jobs_32.png"); } }
        public static EmbeddedResource LiveChatBradeLia_32_Dark { get { return GetResourceByName("LiveChatBradeLia_32_Dark.png"); } }
        public static EmbeddedResource LiveChatBradeLia_32 { get { return GetResourceByName("LiveChatBradeLia_32.png"); } }
        public static EmbeddedResource Logout_32_Dark { get { return GetResourceByName("Logout_32_Dark.png"); } }
        public static EmbeddedResource Logout_32 { get { return GetResourceByName("Logout_32.png"); } }
        public static EmbeddedResource MapSettings_32_Dark { get { return GetResourceByName("MapSettings_32_Dark.png"); } }
        public static EmbeddedResource MapSettings_32 { get { return GetResourceByName("MapSettings_32.png"); } }
        public static EmbeddedResource MatchRotation_32_Dark { get { return GetResourceByName("MatchRotation_32_Dark.png"); } }
        public static EmbeddedResource MatchRotation_32 { get { return GetResourceByName("MatchRotation_32.png"); } }
        public static EmbeddedResource NotificationBradeLia_32 { get { return GetResourceByName("NotificationBradeLia_32.png"); } }
        public static EmbeddedResource NotificationUpdateBradeLia_32_Dark { get { return GetResourceByName("NotificationUpdateBradeLia_32_Dark.png"); } }
        public static EmbeddedResource NotificationBradeLia_32_Dark { get { return GetResourceByName("NotificationBradeLia_32_Dark.png"); } }
        public static EmbeddedResource NotificationUpdateBradeLia_32 { get { return GetResourceByName("NotificationUpdateBradeLia_32.png"); } }
        public static EmbeddedResource Packages_32_Dark { get { return GetResourceByName("Packages_32_Dark.png"); } }
        public static EmbeddedResource Packages_32 { get { return GetResourceByName("Packages_32.png"); } }
        public static EmbeddedResource PointPlacement_32_Dark { get { return GetResourceByName("PointPlacement_32_Dark.png"); } }
        public static EmbeddedResource PointPlacement_32 { get { return GetResourceByName("PointPlacement_32.png"); } }
        public static EmbeddedResource PointReporting_32_Dark { get { return GetResourceByName("PointReporting_32_Dark.png"); } }
        public static EmbeddedResource PointReporting_32 { get { return GetResourceByName("PointReporting_32.png"); } }
        public static EmbeddedResource QuickDimension_32_Dark { get { return GetResourceByName("QuickDimension_32_Dark.png"); } }
        public static EmbeddedResource QuickDimension_32 { get { return GetResourceByName("QuickDimension_32.png"); } }
        public static EmbeddedResource QuickTag_32_Dark { get { return GetResourceByName("QuickTag_32_Dark.png"); } }
        public static EmbeddedResource QuickTag_32 { get { return GetResourceByName("QuickTag_32.png"); } }
        public static EmbeddedResource RackHangerPlacement_32_Dark { get { return GetResourceByName("RackHangerPlacement_32_Dark.png"); } }
        public static EmbeddedResource RackHangerPlacement_32 { get { return GetResourceByName("RackHangerPlacement_32.png"); } }
        public static EmbeddedResource RemoveBetween_32_Dark { get { return GetResourceByName("RemoveBetween_32_Dark.png"); } }
        public static EmbeddedResource RemoveBetween_32 { get { return GetResourceByName("RemoveBetween_32.png"); } }
        public static EmbeddedResource SelectAll_32_Dark { get { return GetResourceByName("SelectAll_32_Dark.png"); } }
        public static EmbeddedResource SelectAll_32 { get { return GetResourceByName("SelectAll_32.png"); } }
        public static EmbeddedResource SpoolEachDuct_32_Dark { get { return GetResourceByName("SpoolEachDuct_32_Dark.png"); } }
        public static EmbeddedResource SpoolEachDuct_32 { get { return GetResourceByName("SpoolEachDuct_32.png"); } }
        public static EmbeddedResource SpoolManager_32_Dark { get { return GetResourceByName("SpoolManager_32_Dark.png"); } }
        public static EmbeddedResource SpoolManager_32 { get { return GetResourceByName("SpoolManager_32.png"); } }
        public static EmbeddedResource SpoolMap_32_Dark { get { return GetResourceByName("SpoolMap_32_Dark.png"); } }
        /// <summary>
        /// SpoolMap has two numbered variations for both the plain and the dark form, giving six
        /// separate resources at this size.
        /// </summary>
        public static EmbeddedResource SpoolMap_32_Dark_Variation_1 { get { return GetResourceByName("SpoolMap_32_Dark_Variation_1.png"); } }
        public static EmbeddedResource SpoolMap_32_Dark_Variation_2 { get { return GetResourceByName("SpoolMap_32_Dark_Variation_2.png"); } }
        public static EmbeddedResource SpoolMap_32_Variation_1 { get { return GetResourceByName("SpoolMap_32_Variation_1.png"); } }
        public static EmbeddedResource SpoolMap_32_Variation_2 { get { return GetResourceByName("SpoolMap_32_Variation_2.png"); } }
        public static EmbeddedResource SpoolMap_32 { get { return GetResourceByName("SpoolMap_32.png"); } }
        public static EmbeddedResource SpoolSetup_32_Dark { get { return GetResourceByName("SpoolSetup_32_Dark.png"); } }
        public static EmbeddedResource SpoolSetup_32 { get { return GetResourceByName("SpoolSetup_32.png"); } }
        public static EmbeddedResource SyncFromCloud_32_Dark { get { return GetResourceByName("SyncFromCloud_32_Dark.png"); } }
        public static EmbeddedResource SyncFromCloud_32 { get { return GetResourceByName("SyncFromCloud_32.png"); } }
        /// <summary>
        /// SyncFromCloud and UploadData each have a single unnumbered _Variation file, while
        /// ValidateMAJ below uses numbered ones.
        /// </summary>
        public static EmbeddedResource SyncFromCloud_32_Variation { get { return GetResourceByName("SyncFromCloud_32_Variation.png"); } }
        public static EmbeddedResource UploadData_32_Dark { get { return GetResourceByName("UploadData_32_Dark.png"); } }
        public static EmbeddedResource UploadData_32 { get { return GetResourceByName("UploadData_32.png"); } }
        public static EmbeddedResource UploadData_32_Variation { get { return GetResourceByName("UploadData_32_Variation.png"); } }
        public static EmbeddedResource UploadSpools_32_Dark { get { return GetResourceByName("UploadSpools_32_Dark.png"); } }
        public static EmbeddedResource UploadSpools_32 { get { return GetResourceByName("UploadSpools_32.png"); } }
        public static EmbeddedResource ValidateMAJ_32_Dark { get { return GetResourceByName("ValidateMAJ_32_Dark.png"); } }
        public static EmbeddedResource ValidateMAJ_32_Dark_Variation_1 { get { return GetResourceByName("ValidateMAJ_32_Dark_Variation_1.png"); } }
        public static EmbeddedResource ValidateMAJ_32_Dark_Variation_2 { get { return GetResourceByName("ValidateMAJ_32_Dark_Variation_2.png"); } }
        public static EmbeddedResource ValidateMAJ_32 { get { return GetResourceByName("ValidateMAJ_32.png"); } }
        public static EmbeddedResource ValidateMAJ_32_Variation_1 { get { return GetResourceByName("ValidateMAJ_32_Variation_1.png"); } }
        public static EmbeddedResource ValidateMAJ_32_Variation_2 { get { return GetResourceByName("ValidateMAJ_32_Variation_2.png"); } }
        public static EmbeddedResource ViewJobDetails_32_Dark { get { return GetResourceByName("ViewJobDetails_32_Dark.png"); } }
        public static EmbeddedResource ViewJobDetails_32 { get { return GetResourceByName("ViewJobDetails_32.png"); } }
        /// <summary>
        /// In this block the Hanger_Clashes file names end in "_icon" with no size, unlike their
        /// "_16" counterparts further down.
        /// </summary>
        public static EmbeddedResource Hanger_Clashes_icon_Dark { get { return GetResourceByName("Hanger_Clashes_icon_Dark.png"); } }
        public static EmbeddedResource Hanger_Clashes_icon_Dark_Variation { get { return GetResourceByName("Hanger_Clashes_icon_Dark_Variation.png"); } }
        public static EmbeddedResource Hanger_Clashes_icon { get { return GetResourceByName("Hanger_Clashes_icon.png"); } }
        public static EmbeddedResource ConnectAnything_32_Dark { get { return GetResourceByName("ConnectAnything_32_Dark.png"); } }
        public static EmbeddedResource ConnectAnything_32 { get { return GetResourceByName("ConnectAnything_32.png"); } }
        public static EmbeddedResource ConnectHangersToHangers_32_Dark { get { return GetResourceByName("ConnectHangersToHangers_32_Dark.png"); } }
        public static EmbeddedResource ConnectHangersToHangers_32 { get { return GetResourceByName("ConnectHangersToHangers_32.png"); } }
        public static EmbeddedResource ConnectRodsToRods_32_Dark { get { return GetResourceByName("ConnectRodsToRods_32_Dark.png"); } }
        public static EmbeddedResource ConnectRodsToRods_32 { get { return GetResourceByName("ConnectRodsToRods_32.png"); } }
        public static EmbeddedResource RemoveStraight_32_Dark { get { return GetResourceByName("RemoveStraight_32_Dark.png"); } }
        public static EmbeddedResource RemoveStraight_32 { get { return GetResourceByName("RemoveStraight_32.png"); } }
        public static EmbeddedResource BulkConnect_32_Dark { get { return GetResourceByName("BulkConnect_32_Dark.png"); } }
        public static EmbeddedResource BulkConnect_32 { get { return GetResourceByName("BulkConnect_32.png"); } }
        public static EmbeddedResource ElementRotation_32_Dark { get { return GetResourceByName("ElementRotation_32_Dark.png"); } }
        public static EmbeddedResource ElementRotation_32 { get { return GetResourceByName("ElementRotation_32.png"); } }
        /// <summary>
        /// From here the plain form is listed before the "_Dark" form, the reverse of the earlier
        /// pairs. Declaration order has no effect on which file a property reads.
        /// </summary>
        public static EmbeddedResource HangerRules_32 { get { return GetResourceByName("HangerRules_32.png"); } }
        public static EmbeddedResource HangerRules_32_Dark { get { return GetResourceByName("HangerRules_32_Dark.png"); } }
        public static EmbeddedResource HangersClashDetection_32 { get { return GetResourceByName("HangersClashDetection_32.png"); } }
        public static EmbeddedResource HangersClashDetection_32_Dark { get { return GetResourceByName("HangersClashDetection_32_Dark.png"); } }
        public static EmbeddedResource HangerSettings_32 { get { return GetResourceByName("HangerSettings_32.png"); } }
        public static EmbeddedResource HangerSettings_32_Dark { get { return GetResourceByName("HangerSettings_32_Dark.png"); } }
        public static EmbeddedResource HangersHealthChecker_32 { get { return GetResourceByName("HangersHealthChecker_32.png"); } }
        public static EmbeddedResource HangersHealthChecker_32_Dark { get { return GetResourceByName("HangersHealthChecker_32_Dark.png"); } }
        /// <summary>
        /// The notification images are distinct files from the base HangersHealthChecker and
        /// UpdateAllHangers images and are cached separately.
        /// </summary>
        public static EmbeddedResource HangersHealthCheckerNotification_32 { get { return GetResourceByName("HangersHealthCheckerNotification_32.png"); } }
        public static EmbeddedResource HangersHealthCheckerNotification_32_Dark { get { return GetResourceByName("HangersHealthCheckerNotification_32_Dark.png"); } }
        public static EmbeddedResource HangerManager_32 { get { return GetResourceByName("HangerManager_32.png"); } }
        public static EmbeddedResource HangerManager_32_Dark { get { return GetResourceByName("HangerManager_32_Dark.png"); } }
        public static EmbeddedResource UpdateAllHangers_32 { get { return GetResourceByName("UpdateAllHangers_32.png"); } }
        public static EmbeddedResource UpdateAllHangers_32_Dark { get { return GetResourceByName("UpdateAllHangers_32_Dark.png"); } }
        public static EmbeddedResource UpdateAllHangersNotification_32 { get { return GetResourceByName("UpdateAllHangersNotification_32.png"); } }
        public static EmbeddedResource UpdateAllHangersNotification_32_Dark { get { return GetResourceByName("UpdateAllHangersNotification_32_Dark.png"); } }
        /// <summary>
        /// Each of the three UpdatePointLoads variants has its own pair of files, so six resources
        /// are listed here.
        /// </summary>
        public static EmbeddedResource UpdatePointLoadsCurrentView_32 { get { return GetResourceByName("UpdatePointLoadsCurrentView_32.png"); } }
        public static EmbeddedResource UpdatePointLoadsCurrentView_32_Dark { get { return GetResourceByName("UpdatePointLoadsCurrentView_32_Dark.png"); } }
        public static EmbeddedResource UpdatePointLoadsEntireModel_32 { get { return GetResourceByName("UpdatePointLoadsEntireModel_32.png"); } }
        public static EmbeddedResource UpdatePointLoadsEntireModel_32_Dark { get { return GetResourceByName("UpdatePointLoadsEntireModel_32_Dark.png"); } }
        public static EmbeddedResource UpdatePointLoadsSelectedHangers_32 { get { return GetResourceByName("UpdatePointLoadsSelectedHangers_32.png"); } }
        public static EmbeddedResource UpdatePointLoadsSelectedHangers_32_Dark { get { return GetResourceByName("UpdatePointLoadsSelectedHangers_32_Dark.png"); } }
        public static EmbeddedResource SingleRodHangers_32 { get { return GetResourceByName("SingleRodHangers_32.png"); } }
        public static EmbeddedResource SingleRodHangers_32_Dark { get { return GetResourceByName("SingleRodHangers_32_Dark.png"); } }
        public static EmbeddedResource TrapezeHangers_32 { get { return GetResourceByName("TrapezeHangers_32.png"); } }
        public static EmbeddedResource TrapezeHangers_32_Dark { get { return GetResourceByName("TrapezeHangers_32_Dark.png"); } }
        public static EmbeddedResource DuctHangers_32 { get { return GetResourceByName("DuctHangers_32.png"); } }
        public static EmbeddedResource DuctHangers_32_Dark { get { return GetResourceByName("DuctHangers_32_Dark.png"); } }
        public static EmbeddedResource AssociateHangers_32 { get { return GetResourceByName("AssociateHangers_32.png"); } }
        public static EmbeddedResource AssociateHangers_32_Dark { get { return GetResourceByName("AssociateHangers_32_Dark.png"); } }
        public static EmbeddedResource DissociateHangers_32 { get { return GetResourceByName("DissociateHangers_32.png"); } }
        public static EmbeddedResource DissociateHangers_32_Dark { get { return GetResourceByName("DissociateHangers_32_Dark.png"); } }
        public static EmbeddedResource AttachHangersToBeams_32 { get { return GetResourceByName("AttachHangersToBeams_32.png"); } }
        public static EmbeddedResource AttachHangersToBeams_32_Dark { get { return GetResourceByName("AttachHangersToBeams_32_Dark.png"); } }
        public static EmbeddedResource DetachHangersFromBeams_32 { get { return GetResourceByName("DetachHangersFromBeams_32.png"); } }
        public static EmbeddedResource DetachHangersFromBeams_32_Dark { get { return GetResourceByName("DetachHangersFromBeams_32_Dark.png"); } }
        public static EmbeddedResource HangerDimensions_32 { get { return GetResourceByName("HangerDimensions_32.png"); } }
        public static EmbeddedResource HangerDimensions_32_Dark { get { return GetResourceByName("HangerDimensions_32_Dark.png"); } }
        public static EmbeddedResource EditHangerSpacing_32 { get { return GetResourceByName("EditHangerSpacing_32.png"); } }
        public static EmbeddedResource EditHangerSpacing_32_Dark { get { return GetResourceByName("EditHangerSpacing_32_Dark.png"); } }
        public static EmbeddedResource SelectHangersChecked_32 { get { return GetResourceByName("SelectHangersChecked_32.png"); } }
        public static EmbeddedResource SelectHangersChecked_32_Dark { get { return GetResourceByName("SelectHangersChecked_32_Dark.png"); } }
        public static EmbeddedResource SelectHangersUnchecked_32 { get { return GetResourceByName("SelectHangersUnchecked_32.png"); } }
        public static EmbeddedResource SelectHangersUnchecked_32_Dark { get { return GetResourceByName("SelectHangersUnchecked_32_Dark.png"); } }
        public static EmbeddedResource AlignHangers_32 { get { return GetResourceByName("AlignHangers_32.png"); } }
        public static EmbeddedResource AlignHangers_32_Dark { get { return GetResourceByName("AlignHangers_32_Dark.png"); } }
        public static EmbeddedResource AttachPipesBothSides_32 { get { return GetResourceByName("AttachPipesBothSides_32.png"); } }
        public static EmbeddedResource AttachPipesBothSides_32_Dark { get { return GetResourceByName("AttachPipesBothSides_32_Dark.png"); } }
        public static EmbeddedResource ContentManager_32 { get { return GetResourceByName("ContentManager_32.png"); } }
        public static EmbeddedResource ContentManager_32_Dark { get { return GetResourceByName("ContentManager_32_Dark.png"); } }
        public static EmbeddedResource PointManager_32 { get { return GetResourceByName("PointManager_32.png"); } }
        public static EmbeddedResource PointManager_32_Dark { get { return GetResourceByName("PointManager_32_Dark.png"); } }
        public static EmbeddedResource ClashDetection_32 { get { return GetResourceByName("ClashDetection_32.png"); } }
        public static EmbeddedResource ClashDetection_32_Dark { get { return GetResourceByName("ClashDetection_32_Dark.png"); } }
        public static EmbeddedResource MatchSlopeToStructure_32 { get { return GetResourceByName("MatchSlopeToStructure_32.png"); } }
        public static EmbeddedResource MatchSlopeToStructure_32_Dark { get { return GetResourceByName("MatchSlopeToStructure_32_Dark.png"); } }
        /// <summary>
        /// Files ending in "_16" mirror the "_32" set above under the same naming rules and the
        /// same cache. Each is a separate resource from its "_32" sibling.
        /// </summary>
        public static EmbeddedResource Help_16_Dark { get { return GetResourceByName("Help_16_Dark.png"); } }
        public static EmbeddedResource Help_16 { get { return GetResourceByName("Help_16.png"); } }
        public static EmbeddedResource Update_16_Dark { get { return GetResourceByName("Update_16_Dark.png"); } }
        public static EmbeddedResource Update_16 { get { return GetResourceByName("Update_16.png"); } }
        public static EmbeddedResource Randoms_16_Dark { get { return GetResourceByName("Randoms_16_Dark.png"); } }
        public static EmbeddedResource Randoms_16 { get { return GetResourceByName("Randoms_16.png"); } }
        public static EmbeddedResource AlignBranch_16_Dark { get { return GetResourceByName("AlignBranch_16_Dark.png"); } }
        public static EmbeddedResource AlignBranch_16 { get { return GetResourceByName("AlignBranch_16.png"); } }
        public static EmbeddedResource AutoJoint_16_Dark { get { return GetResourceByName("AutoJoint_16_Dark.png"); } }
        public static EmbeddedResource AutoJoint_16 { get { return GetResourceByName("AutoJoint_16.png"); } }
        public static EmbeddedResource AutoSpool_16_Dark { get { return GetResourceByName("AutoSpool_16_Dark.png"); } }
        public static EmbeddedResource AutoSpool_16 { get { return GetResourceByName("AutoSpool_16.png"); } }
        public static EmbeddedResource BreakConnections_16_Dark { get { return GetResourceByName("BreakConnections_16_Dark.png"); } }
        public static EmbeddedResource BreakConnections_16 { get { return GetResourceByName("BreakConnections_16.png"); } }
        public static EmbeddedResource BreakSpool_16_Dark { get { return GetResourceByName("BreakSpool_16_Dark.png"); } }
        public static EmbeddedResource BreakSpool_16 { get { return GetResourceByName("BreakSpool_16.png"); } }
        public static EmbeddedResource Classification_16_Dark { get { return GetResourceByName("Classification_16_Dark.png"); } }
        public static EmbeddedResource Classification_16 { get { return GetResourceByName("Classification_16.png"); } }
        public static EmbeddedResource Color_16_Dark { get { return GetResourceByName("Color_16_Dark.png"); } }
        public static EmbeddedResource Color_16 { get { return GetResourceByName("Color_16.png"); } }
        public static EmbeddedResource ColumnMapper_16_Dark { get { return GetResourceByName("ColumnMapper_16_Dark.png"); } }
        public static EmbeddedResource ColumnMapper_16 { get { return GetResourceByName("ColumnMapper_16.png"); } }
        public static EmbeddedResource ContactBradeLia_16_Dark { get { return GetResourceByName("ContactBradeLia_16_Dark.png"); } }
        public static EmbeddedResource ContactBradeLia_16 { get { return GetResourceByName("ContactBradeLia_16.png"); } }
        public static EmbeddedResource ConvertPoints_16_Dark { get { return GetResourceByName("ConvertPoints_16_Dark.png"); } }
        public static EmbeddedResource ConvertPoints_16 { get { return GetResourceByName("ConvertPoints_16.png"); } }
        public static EmbeddedResource ConvertSpools_16_Dark { get { return GetResourceByName("ConvertSpools_16_Dark.png"); } }
        public static EmbeddedResource ConvertSpools_16 { get { return GetResourceByName("ConvertSpools_16.png"); } }
        public static EmbeddedResource CreateSpool_16_Dark { get { return GetResourceByName("CreateSpool_16_Dark.png"); } }
        public static EmbeddedResource CreateSpool_16 { get { return GetResourceByName("CreateSpool_16.png"); } }
        public static EmbeddedResource DivideSpools_16_Dark { get { return GetResourceByName("DivideSpools_16_Dark.png"); } }
        public static EmbeddedResource DivideSpools_16 { get { return GetResourceByName("DivideSpools_16.png"); } }
        public static EmbeddedResource ExportMAJ_16_Dark { get { return GetResourceByName("ExportMAJ_16_Dark.png"); } }
        public static EmbeddedResource ExportMAJ_16 { get { return GetResourceByName("ExportMAJ_16.png"); } }
        public static EmbeddedResource ExportPCF_16_Dark { get { return GetResourceByName("ExportPCF_16_Dark.png"); } }
        public static EmbeddedResource ExportPCF_16 { get { return GetResourceByName("ExportPCF_16.png"); } }
        public static EmbeddedResource FabricationProperties_16_Dark { get { return GetResourceByName("FabricationProperties_16_Dark.png"); } }
        public static EmbeddedResource FabricationProperties_16 { get { return GetResourceByName("FabricationProperties_16.png"); } }
        public static EmbeddedResource FeedbackLike_16_Dark { get { return GetResourceByName("FeedbackLike_16_Dark.png"); } }
        public static EmbeddedResource FeedbackLike_16 { get { return GetResourceByName("FeedbackLike_16.png"); } }
        /// <summary>
        /// Like their "_32" counterparts, these two read the "NewFixConnections" files rather than
        /// files named after the property.
        /// </summary>
        public static EmbeddedResource FixConnections_16_Dark { get { return GetResourceByName("NewFixConnections_16_Dark.png"); } }
        public static EmbeddedResource FixConnections_16 { get { return GetResourceByName("NewFixConnections_16.png"); } }
        public static EmbeddedResource HangerReporting_16_Dark { get { return GetResourceByName("HangerReporting_16_Dark.png"); } }
        public static EmbeddedResource HangerReporting_16 { get { return GetResourceByName("HangerReporting_16.png"); } }
        public static EmbeddedResource ItemNumber_16_Dark { get { return GetResourceByName("ItemNumber_16_Dark.png"); } }
        public static EmbeddedResource ItemNumber_16 { get { return GetResourceByName("ItemNumber_16.png"); } }
        public static EmbeddedResource Jobs_16_Dark { get { return GetResourceByName("Jobs_16_Dark.png"); } }
        public static EmbeddedResource Jobs_16 { get { return GetResourceByName("Jobs_16.png"); } }
        public static EmbeddedResource LiveChatBradeLia_16_Dark { get { return GetResourceByName("LiveChatBradeLia_16_Dark.png"); } }
        public static EmbeddedResource LiveChatBradeLia_16 { get { return GetResourceByName("LiveChatBradeLia_16.png"); } }
        public static EmbeddedResource Logout_16_Dark { get { return GetResourceByName("Logout_16_Dark.png"); } }
        public static EmbeddedResource Logout_16 { get { return GetResourceByName("Logout_16.png"); } }
        public static EmbeddedResource MapSettings_16_Dark { get { return GetResourceByName("MapSettings_16_Dark.png"); } }
        public static EmbeddedResource MapSettings_16 { get { return GetResourceByName("MapSettings_16.png"); } }
        /// <summary>
        /// Both MergeSpools sizes are declared together inside the "_16" run. Only the file name,
        /// not the position, decides which resource is read.
        /// </summary>
        public static EmbeddedResource MergeSpools_16 { get { return GetResourceByName("MergeSpools_16.png"); } }
        public static EmbeddedResource MergeSpools_32 { get { return GetResourceByName("MergeSpools_32.png"); } }
        public static EmbeddedResource MergeSpools_16_Dark { get { return GetResourceByName("MergeSpools_16_Dark.png"); } }
        public static EmbeddedResource MergeSpools_32_Dark { get { return GetResourceByName("MergeSpools_32_Dark.png"); } }
        public static EmbeddedResource MatchRotation_16_Dark { get { return GetResourceByName("MatchRotation_16_Dark.png"); } }
        public static EmbeddedResource MatchRotation_16 { get { return GetResourceByName("MatchRotation_16.png"); } }
        public static EmbeddedResource NotificationBradeLia_16_Dark { get { return GetResourceByName("NotificationBradeLia_16_Dark.png"); } }
        public static EmbeddedResource NotificationBradeLia_16 { get { return GetResourceByName("NotificationBradeLia_16.png"); } }
        public static EmbeddedResource NotificationUpdateBradeLia_16_Dark { get { return GetResourceByName("NotificationUpdateBradeLia_16_Dark.png"); } }
        public static EmbeddedResource NotificationUpdateBradeLia_16 { get { return GetResourceByName("NotificationUpdateBradeLia_16.png"); } }
        public static EmbeddedResource Packages_16_Dark { get { return GetResourceByName("Packages_16_Dark.png"); } }
        public static EmbeddedResource Packages_16 { get { return GetResourceByName("Packages_16.png"); } }
        public static EmbeddedResource PointPlacement_16_Dark { get { return GetResourceByName("PointPlacement_16_Dark.png"); } }
        public static EmbeddedResource PointPlacement_16 { get { return GetResourceByName("PointPlacement_16.png"); } }
        public static EmbeddedResource PointReporting_16_Dark { get { return GetResourceByName("PointReporting_16_Dark.png"); } }
        public static EmbeddedResource PointReporting_16 { get { return GetResourceByName("PointReporting_16.png"); } }
        public static EmbeddedResource QuickDimension_16_Dark { get { return GetResourceByName("QuickDimension_16_Dark.png"); } }
        public static EmbeddedResource QuickDimension_16 { get { return GetResourceByName("QuickDimension_16.png"); } }
        public static EmbeddedResource QuickTag_16_Dark { get { return GetResourceByName("QuickTag_16_Dark.png"); } }
        public static EmbeddedResource QuickTag_16 { get { return GetResourceByName("QuickTag_16.png"); } }
        public static EmbeddedResource RackHangerPlacement_16_Dark { get { return GetResourceByName("RackHangerPlacement_16_Dark.png"); } }
        public static EmbeddedResource RackHangerPlacement_16 { get { return GetResourceByName("RackHangerPlacement_16.png"); } }
        public static EmbeddedResource RemoveBetween_16_Dark { get { return GetResourceByName("RemoveBetween_16_Dark.png"); } }
        public static EmbeddedResource RemoveBetween_16 { get { return GetResourceByName("RemoveBetween_16.png"); } }
        public static EmbeddedResource SelectAll_16_Dark { get { return GetResourceByName("SelectAll_16_Dark.png"); } }
        public static EmbeddedResource SelectAll_16 { get { return GetResourceByName("SelectAll_16.png"); } }
        public static EmbeddedResource SpoolEachDuct_16_Dark { get { return GetResourceByName("SpoolEachDuct_16_Dark.png"); } }
        public static EmbeddedResource SpoolEachDuct_16 { get { return GetResourceByName("SpoolEachDuct_16.png"); } }
        public static EmbeddedResource SpoolManager_16_Dark { get { return GetResourceByName("SpoolManager_16_Dark.png"); } }
        public static EmbeddedResource SpoolManager_16 { get { return GetResourceByName("SpoolManager_16.png"); } }
        public static EmbeddedResource SpoolMap_16_Dark { get { return GetResourceByName("SpoolMap_16_Dark.png"); } }
        public static EmbeddedResource SpoolMap_16_Dark_Variation_1 { get { return GetResourceByName("SpoolMap_16_Dark_Variation_1.png"); } }
        public static EmbeddedResource SpoolMap_16_Dark_Variation_2 { get { return GetResourceByName("SpoolMap_16_Dark_Variation_2.png"); } }
        public static EmbeddedResource SpoolMap_16_Variation_1 { get { return GetResourceByName("SpoolMap_16_Variation_1.png"); } }
        public static EmbeddedResource SpoolMap_16_Variation_2 { get { return GetResourceByName("SpoolMap_16_Variation_2.png"); } }
        public static EmbeddedResource SpoolMap_16 { get { return GetResourceByName("SpoolMap_16.png"); } }
        public static EmbeddedResource SpoolSetup_16_Dark { get { return GetResourceByName("SpoolSetup_16_Dark.png"); } }
        public static EmbeddedResource SpoolSetup_16 { get { return GetResourceByName("SpoolSetup_16.png"); } }
        public static EmbeddedResource SyncFromCloud_16_Dark { get { return GetResourceByName("SyncFromCloud_16_Dark.png"); } }
        public static EmbeddedResource SyncFromCloud_16 { get { return GetResourceByName("SyncFromCloud_16.png"); } }
        public static EmbeddedResource SyncFromCloud_16_Variation { get { return GetResourceByName("SyncFromCloud_16_Variation.png"); } }
        public static EmbeddedResource UploadData_16_Dark { get { return GetResourceByName("UploadData_16_Dark.png"); } }
        public static EmbeddedResource UploadData_16 { get { return GetResourceByName("UploadData_16.png"); } }
        public static EmbeddedResource UploadData_16_Variation { get { return GetResourceByName("UploadData_16_Variation.png"); } }
        public static EmbeddedResource UploadSpools_16_Dark { get { return GetResourceByName("UploadSpools_16_Dark.png"); } }
        public static EmbeddedResource UploadSpools_16 { get { return GetResourceByName("UploadSpools_16.png"); } }
        public static EmbeddedResource ValidateMAJ_16_Dark { get { return GetResourceByName("ValidateMAJ_16_Dark.png"); } }
        public static EmbeddedResource ValidateMAJ_16_Dark_Variation_1 { get { return GetResourceByName("ValidateMAJ_16_Dark_Variation_1.png"); } }
        public static EmbeddedResource ValidateMAJ_16_Dark_Variation_2 { get { return GetResourceByName("ValidateMAJ_16_Dark_Variation_2.png"); } }
        public static EmbeddedResource ValidateMAJ_16 { get { return GetResourceByName("ValidateMAJ_16.png"); } }
        public static EmbeddedResource ValidateMAJ_16_Variation_1 { get { return GetResourceByName("ValidateMAJ_16_Variation_1.png"); } }
        public static EmbeddedResource ValidateMAJ_16_Variation_2 { get { return GetResourceByName("ValidateMAJ_16_Variation_2.png"); } }
        public static EmbeddedResource ViewJobDetails_16_Dark { get { return GetResourceByName("ViewJobDetails_16_Dark.png"); } }
        public static EmbeddedResource ViewJobDetails_16 { get { return GetResourceByName("ViewJobDetails_16.png"); } }
        /// <summary>
        /// At this size the Hanger_Clashes file names carry "_16" after "_icon".
        /// </summary>
        public static EmbeddedResource Hanger_Clashes_icon_16_Dark { get { return GetResourceByName("Hanger_Clashes_icon_16_Dark.png"); } }
        public static EmbeddedResource Hanger_Clashes_icon_16_Dark_Variation { get { return GetResourceByName("Hanger_Clashes_icon_16_Dark_Variation.png"); } }
        public static EmbeddedResource Hanger_Clashes_icon_16 { get { return GetResourceByName("Hanger_Clashes_icon_16.png"); } }
        public static EmbeddedResource ConnectAnything_16_Dark { get { return GetResourceByName("ConnectAnything_16_Dark.png"); } }
        public static EmbeddedResource ConnectAnything_16 { get { return GetResourceByName("ConnectAnything_16.png"); } }
        public static EmbeddedResource ConnectHangersToHangers_16_Dark { get { return GetResourceByName("ConnectHangersToHangers_16_Dark.png"); } }
        public static EmbeddedResource ConnectHangersToHangers_16 { get { return GetResourceByName("ConnectHangersToHangers_16.png"); } }
        public static EmbeddedResource ConnectRodsToRods_16_Dark { get { return GetResourceByName("ConnectRodsToRods_16_Dark.png"); } }
        public static EmbeddedResource ConnectRodsToRods_16 { get { return GetResourceByName("ConnectRodsToRods_16.png"); } }
        public static EmbeddedResource RemoveStraight_16_Dark { get { return GetResourceByName("RemoveStraight_16_Dark.png"); } }
        public static EmbeddedResource RemoveStraight_16 { get { return GetResourceByName("RemoveStraight_16.png"); } }
        public static EmbeddedResource BulkConnect_16_Dark { get { return GetResourceByName("BulkConnect_16_Dark.png"); } }
        public static EmbeddedResource BulkConnect_16 { get { return GetResourceByName("BulkConnect_16.png"); } }
        public static EmbeddedResource ElementRotation_16_Dark { get { return GetResourceByName("ElementRotation_16_Dark.png"); } }
        public static EmbeddedResource ElementRotation_16 { get { return GetResourceByName("ElementRotation_16.png"); } }
        public static EmbeddedResource HangerRules_16 { get { return GetResourceByName("HangerRules_16.png"); } }
        public static EmbeddedResource HangerRules_16_Dark { get { return GetResourceByName("HangerRules_16_Dark.png"); } }
        public static EmbeddedResource HangersClashDetection_16 { get { return GetResourceByName("HangersClashDetection_16.png"); } }
        public static EmbeddedResource HangersClashDetection_16_Dark { get { return GetResourceByName("HangersClashDetection_16_Dark.png"); } }
        public static EmbeddedResource HangerSettings_16 { get { return GetResourceByName("HangerSettings_16.png"); } }
        public static EmbeddedResource HangerSettings_16_Dark { get { return GetResourceByName("HangerSettings_16_Dark.png"); } }
        public static EmbeddedResource HangersHealthChecker_16 { get { return GetResourceByName("HangersHealthChecker_16.png"); } }
        public static EmbeddedResource HangersHealthChecker_16_Dark { get { return GetResourceByName("HangersHealthChecker_16_Dark.png"); } }
        public static EmbeddedResource HangersHealthCheckerNotification_16 { get { return GetResourceByName("HangersHealthCheckerNotification_16.png"); } }
        public static EmbeddedResource HangersHealthCheckerNotification_16_Dark { get { return GetResourceByName("HangersHealthCheckerNotification_16_Dark.png"); } }
        public static EmbeddedResource HangerManager_16 { get { return GetResourceByName("HangerManager_16.png"); } }
        public static EmbeddedResource HangerManager_16_Dark { get { return GetResourceByName("HangerManager_16_Dark.png"); } }
        public static EmbeddedResource UpdateAllHangers_16 { get { return GetResourceByName("UpdateAllHangers_16.png"); } }
        public static EmbeddedResource UpdateAllHangers_16_Dark { get { return GetResourceByName("UpdateAllHangers_16_Dark.png"); } }
        public static EmbeddedResource UpdateAllHangersNotification_16 { get { return GetResourceByName("UpdateAllHangersNotification_16.png"); } }
        public static EmbeddedResource UpdateAllHangersNotification_16_Dark { get { return GetResourceByName("UpdateAllHangersNotification_16_Dark.png"); } }
        public static EmbeddedResource UpdatePointLoadsCurrentView_16 { get { return GetResourceByName("UpdatePointLoadsCurrentView_16.png"); } }
        public static EmbeddedResource UpdatePointLoadsCurrentView_16_Dark { get { return GetResourceByName("UpdatePointLoadsCurrentView_16_Dark.png"); } }
        public static EmbeddedResource UpdatePointLoadsEntireModel_16 { get { return GetResourceByName("UpdatePointLoadsEntireModel_16.png"); } }
        public static EmbeddedResource UpdatePointLoadsEntireModel_16_Dark { get { return GetResourceByName("UpdatePointLoadsEntireModel_16_Dark.png"); } }
        public static EmbeddedResource UpdatePointLoadsSelectedHangers_16 { get { return GetResourceByName("UpdatePointLoadsSelectedHangers_16.png"); } }
        public static EmbeddedResource UpdatePointLoadsSelectedHangers_16_Dark { get { return GetResourceByName("UpdatePointLoadsSelectedHangers_16_Dark.png"); } }
        public static EmbeddedResource SingleRodHangers_16 { get { return GetResourceByName("SingleRodHangers_16.png"); } }
        public static EmbeddedResource SingleRodHangers_16_Dark { get { return GetResourceByName("SingleRodHangers_16_Dark.png"); } }
        public static EmbeddedResource TrapezeHangers_16 { get { return GetResourceByName("TrapezeHangers_16.png"); } }
        public static EmbeddedResource TrapezeHangers_16_Dark { get { return GetResourceByName("TrapezeHangers_16_Dark.png"); } }
        public static EmbeddedResource DuctHangers_16 { get { return GetResourceByName("DuctHangers_16.png"); } }
        public static EmbeddedResource DuctHangers_16_Dark { get { return GetResourceByName("DuctHangers_16_Dark.png"); } }
        public static EmbeddedResource AssociateHangers_16 { get { return GetResourceByName("AssociateHangers_16.png"); } }
        public static EmbeddedResource AssociateHangers_16_Dark { get { return GetResourceByName("AssociateHangers_16_Dark.png"); } }
        public static EmbeddedResource DissociateHangers_16 { get { return GetResourceByName("DissociateHangers_16.png"); } }
        public static EmbeddedResource DissociateHangers_16_Dark { get { return GetResourceByName("DissociateHangers_16_Dark.png"); } }
        public static EmbeddedResource AttachHangersToBeams_16 { get { return GetResourceByName("AttachHangersToBeams_16.png"); } }
        public static EmbeddedResource AttachHangersToBeams_16_Dark { get { return GetResourceByName("AttachHangersToBeams_16_Dark.png"); } }
        public static EmbeddedResource DetachHangersFromBeams_16 { get { return GetResourceByName("DetachHangersFromBeams_16.png"); } }
        public static EmbeddedResource DetachHangersFromBeams_16_Dark { get { return GetResourceByName("DetachHangersFromBeams_16_Dark.png"); } }
        public static EmbeddedResource HangerDimensions_16 { get { return GetResourceByName("HangerDimensions_16.png"); } }
        public static EmbeddedResource HangerDimensions_16_Dark { get { return GetResourceByName("HangerDimensions_16_Dark.png"); } }
        public static EmbeddedResource EditHangerSpacing_16 { get { return GetResourceByName("EditHangerSpacing_16.png"); } }
        public static EmbeddedResource EditHangerSpacing_16_Dark { get { return GetResourceByName("EditHangerSpacing_16_Dark.png"); } }
        public static EmbeddedResource SelectHangersChecked_16 { get { return GetResourceByName("SelectHangersChecked_16.png"); } }
        public static EmbeddedResource SelectHangersChecked_16_Dark { get { return GetResourceByName("SelectHangersChecked_16_Dark.png"); } }
        public static EmbeddedResource SelectHangersUnchecked_16 { get { return GetResourceByName("SelectHangersUnchecked_16.png"); } }
        public static EmbeddedResource SelectHangersUnchecked_16_Dark { get { return GetResourceByName("SelectHangersUnchecked_16_Dark.png"); } }
        public static EmbeddedResource AlignHangers_16 { get { return GetResourceByName("AlignHangers_16.png"); } }
        public static EmbeddedResource AlignHangers_16_Dark { get { return GetResourceByName("AlignHangers_16_Dark.png"); } }
        public static EmbeddedResource AttachPipesBothSides_16 { get { return GetResourceByName("AttachPipesBothSides_16.png"); } }
        public static EmbeddedResource AttachPipesBothSides_16_Dark { get { return GetResourceByName("AttachPipesBothSides_16_Dark.png"); } }
        public static EmbeddedResource ContentManager_16 { get { return GetResourceByName("ContentManager_16.png"); } }
        public static EmbeddedResource ContentManager_16_Dark { get { return GetResourceByName("ContentManager_16_Dark.png"); } }
        public static EmbeddedResource PointManager_16 { get { return GetResourceByName("PointManager_16.png"); } }
        public static EmbeddedResource PointManager_16_Dark { get { return GetResourceByName("PointManager_16_Dark.png"); } }
        public static EmbeddedResource ClashDetection_16 { get { return GetResourceByName("ClashDetection_16.png"); } }
        public static EmbeddedResource ClashDetection_16_Dark { get { return GetResourceByName("ClashDetection_16_Dark.png"); } }
        public static EmbeddedResource MatchSlopeToStructure_16 { get { return GetResourceByName("MatchSlopeToStructure_16.png"); } }
        public static EmbeddedResource MatchSlopeToStructure_16_Dark { get { return GetResourceByName("MatchSlopeToStructure_16_Dark.png"); } }
        public static EmbeddedResource BIMPRO_Logo_16 { get { return GetResourceByName("BIMPRO_Logo_16.png"); } }
        public static EmbeddedResource BIMPRO_Logo_32 { get { return GetResourceByName("BIMPRO_Logo_32.png"); } }
        /// <summary>
        /// These two read the same files as Update_16 and Update_32. Through the cache, both pairs
        /// of properties return the very same EmbeddedResource instances and share their bitmaps.
        /// </summary>
        public static EmbeddedResource UpdateParameters_16 { get { return GetResourceByName("Update_16.png"); } }
        public static EmbeddedResource UpdateParameters_32 { get { return GetResourceByName("Update_32.png"); } }
        public static EmbeddedResource ModelMaintenance_16 { get { return GetResourceByName("ModelMaintenance_32.png"); } }
        public static EmbeddedResource ModelMaintenance_16_Dark { get { return GetResourceByName("ModelMaintenance_32_Dark.png"); } }
        public static EmbeddedResource ModelMaintenance_32 { get { return GetResourceByName("ModelMaintenance_32.png"); } }
        public static EmbeddedResource ModelMaintenance_32_Dark { get { return GetResourceByName("ModelMaintenance_32_Dark.png"); } }
        public static EmbeddedResource ModelMaintenanceNotification_32_Dark { get { return GetResourceByName("ModelMaintenanceNotification_32.png"); } }
        public static EmbeddedResource ModelMaintenanceNotification_32 { get { return GetResourceByName("ModelMaintenanceNotification_32.png"); } }
        public static EmbeddedResource FabPro_SpoolNaming_16 { get { return GetResourceByName("FabPro_SpoolNaming_16.png"); } }
        public static EmbeddedResource FabPro_SpoolNaming_32 { get { return GetResourceByName("FabPro_SpoolNaming_32.png"); } }
        public static EmbeddedResource IsSpooled_16 { get { return GetResourceByName("IsSpooled_16.png"); } }
        /// <summary>
        /// IsSpooled_32 reads "IsSpooled32.png", the same file as IsSpooled32, and so returns that
        /// property's cached instance. IsSpooled_16 reads its own "IsSpooled_16.png".
        /// </summary>
        public static EmbeddedResource IsSpooled_32 { get { return GetResourceByName("IsSpooled32.png"); } }
        /// <summary>
        /// FeedbackLike_64 is the only file here whose name carries "_64"; it is loaded like every
        /// other icon.
        /// </summary>
        public static EmbeddedResource FeedbackLike_64 { get { return GetResourceByName("FeedbackLike_64.png"); } }
        /// <summary>
        /// SelectAllLike_16 and SelectAllLike_32 reuse the SelectAll_16 and SelectAll_32 file
        /// names, so they share those properties' cache entries and instances.
        /// </summary>
        public static EmbeddedResource SelectAllLike_16 { get { return GetResourceByName("SelectAll_16.png"); } }
        public static EmbeddedResource SelectAllLike_32 { get { return GetResourceByName("SelectAll_32.png"); } }
        public static EmbeddedResource PlaceHolderIcon { get { return GetResourceByName("PlaceHolderIcon.png"); } }
        public static EmbeddedResource PlaceHolderIcon_16 { get { return GetResourceByName("PlaceHolderIcon_16.png"); } }

        #endregion

        #region Shared Library

        /// <summary>
        /// The shared-library images use free-form file names that mix lower case with suffixes
        /// such as "_32x32". Because the lookups are case-sensitive, each string must match its
        /// embedded name character for character.
        /// </summary>
        public static EmbeddedResource BraceByRule_32 { get { return GetResourceByName("Brace_By_Rule_icon_32x32.png"); } }
        public static EmbeddedResource Calcs_32 { get { return GetResourceByName("calcs.png"); } }
        public static EmbeddedResource ClearHeatMap_32 { get { return GetResourceByName("clearHeatMap.png"); } }
        public static EmbeddedResource Braterio_32 { get { return GetResourceByName("braterio.png"); } }
        /// <summary>
        /// A file in the BrateRio sub-folder is named with that prefix, for example
        /// "BrateRio.BraterioHangerWorks.png" under the Resources folder. BraterioConstruction, on
        /// the next line, is looked up at the folder's top level instead.
        /// </summary>
        public static EmbeddedResource BraterioHangerWorks { get { return GetResourceByName(resourceSubFolder_BrateRio + "." + "BraterioHangerWorks.png"); } }
        public static EmbeddedResource BraterioConstruction { get { return GetResourceByName("BraterioConstruction.png"); } }
        public static EmbeddedResource BradeLiaBIM { get { return GetResourceByName("BradeLiaBIM.png"); } }
        public static EmbeddedResource HeatMap_32 { get { return GetResourceByName("heatMap.png"); } }
        public static EmbeddedResource Labels_32 { get { return GetResourceByName("labels.png"); } }
        public static EmbeddedResource LateralRigidBrace_32 { get { return GetResourceByName("Lateral_Rigid_icon_32x32.png"); } }
        public static EmbeddedResource LongitudinalBrace_32 { get { return GetResourceByName("Longitudinal_icon_32x32.png"); } }
        public static EmbeddedResource Merge_32 { get { return GetResourceByName("Merge_icon_32x32.png"); } }
        public static EmbeddedResource Modify_32 { get { return GetResourceByName("modify.png"); } }
        public static EmbeddedResource PeContacts_32 { get { return GetResourceByName("PE_Contacts_icon.png"); } }
        public static EmbeddedResource Points_32 { get { return GetResourceByName("points.png"); } }
        public static EmbeddedResource ReEngineerHangers_32 { get { return GetResourceByName("Reengineered_Hangers_icon_32x32.png"); } }
        /// <summary>
        /// RunOfHangers_32 reads "hangers.png", while SingleHanger_32 reads "hanger.png". Here the
        /// property names do not follow the file names.
        /// </summary>
        public static EmbeddedResource RunOfHangers_32 { get { return GetResourceByName("hangers.png"); } }
        public static EmbeddedResource Schedules_32 { get { return GetResourceByName("schedule.png"); } }
        public static EmbeddedResource Select_32 { get { return GetResourceByName("select.png"); } }
        public static EmbeddedResource Settings_32 { get { return GetResourceByName("settings.png"); } }
        public static EmbeddedResource Sheets_32 { get { return GetResourceByName("sheets.png"); } }
        public static EmbeddedResource SingleHanger_32 { get { return GetResourceByName("hanger.png"); } }
        /// <summary>
        /// "update.png" is a different resource from "Update_16.png" and "Update_32.png", because
        /// the names differ in case and suffix.
        /// </summary>
        public static EmbeddedResource update { get { return GetResourceByName("update.png"); } }
        public static EmbeddedResource Weight_32 { get { return GetResourceByName("weight.png"); } }
        public static EmbeddedResource Trapeze_Hanger { get { return GetResourceByName(resourceSubFolder_DirectShapeHangers + "." + "trapeze_hanger.png"); } }
        public static EmbeddedResource Clevis_Hanger { get { return GetResourceByName(resourceSubFolder_DirectShapeHangers + "." + "clevis_hanger.png"); } }
        public static EmbeddedResource J_Hanger { get { return GetResourceByName(resourceSubFolder_DirectShapeHangers + "." + "j_hanger.png"); } }
        /// <summary>
        /// Both logo properties here read files distinct from the sized logo files in the icon
        /// block, so each is cached separately.
        /// </summary>
        public static EmbeddedResource BIMPRO_Logo { get { return GetResourceByName("BIMPRO_Logo.png"); } }
        public static EmbeddedResource BIMPro_Logo_LG { get { return GetResourceByName("BIMPro_Logo_LG.png"); } }
        /// <summary>
        /// Concatenating the constant, a dot and the file name gives the same result as the
        /// interpolated strings used further down.
        /// </summary>
        public static EmbeddedResource HangerPlacement_CutSettings { get { return GetResourceByName(resourceSubFolder_SettingsImages + "." + "HangerPlacement_CutSettings.png"); } }
        public static EmbeddedResource HangerPlacement_RackSettings { get { return GetResourceByName(resourceSubFolder_SettingsImages + "." + "HangerPlacement_RackSettings.png"); } }
        /// <summary>
        /// These interpolated paths add one more folder under SettingsImages, for example
        /// "SettingsImages.Dimensions_OLet.OLets_BothEnds.png", before the Resources prefix is
        /// applied.
        /// </summary>
        public static EmbeddedResource QuickDimension_OLets_BothEnds { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OLet.OLets_BothEnds.png"); } }
        public static EmbeddedResource QuickDimension_OLets_NearestEnd { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OLet.OLets_NearestEnd.png"); } }
        public static EmbeddedResource QuickDimension_OLets_SameEnd { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OLet.OLets_SameEnd.png"); } }
        /// <summary>
        /// The OverallRun variants share the Dimensions_OverallRun sub-folder. Each name is a
        /// separate resource and a separate cache entry.
        /// </summary>
        public static EmbeddedResource QuickDimension_OverallRun_All { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OverallRun.OverallRun_All.png"); } }
        public static EmbeddedResource QuickDimension_OverallRun_BreakAtTeesAndWyes { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OverallRun.OverallRun_BreakAtTeesAndWyes.png"); } }
        public static EmbeddedResource QuickDimension_OverallRun_BreakAtTeesAndWyes_SuperSet { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OverallRun.OverallRun_BreakAtTeesAndWyes_SuperSet.png"); } }
        public static EmbeddedResource QuickDimension_OverallRun_FittingToFitting { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OverallRun.OverallRun_FittingToFitting.png"); } }
        public static EmbeddedResource QuickDimension_OverallRun_FittingToFitting_BreakAtTeesAndWyes { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OverallRun.OverallRun_FittingToFitting_BreakAtTeesAndWyes.png"); } }
        public static EmbeddedResource QuickDimension_OverallRun_FittingToFitting_SuperSet { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OverallRun.OverallRun_FittingToFitting_SuperSet.png"); } }
        public static EmbeddedResource QuickDimension_OverallRun_None { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OverallRun.OverallRun_None.png"); } }
        public static EmbeddedResource QuickDimension_OverallRun_SuperSet { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_OverallRun.OverallRun_SuperSet.png"); } }
        /// <summary>
        /// The RollingOffset images sit in their own sub-folder, Dimensions_RollingOffset, under
        /// SettingsImages.
        /// </summary>
        public static EmbeddedResource QuickDimension_RollingOffset_LongestStraight { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_RollingOffset.RollingOffset_LongestStraight.png"); } }
        public static EmbeddedResource QuickDimension_RollingOffset_Project { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.Dimensions_RollingOffset.RollingOffset_Project.png"); } }
        /// <summary>
        /// These deck and beam images sit directly in SettingsImages, one folder level below
        /// Resources.
        /// </summary>
        public static EmbeddedResource DeckOffset { get { return GetResourceByName(resourceSubFolder_SettingsImages + "." + "HangerSettings_Deck_Offset.png"); } }
        public static EmbeddedResource BeamClamp1 { get { return GetResourceByName(resourceSubFolder_SettingsImages + "." + "Beam_Clamp_1.png"); } }
        public static EmbeddedResource BeamClamp2 { get { return GetResourceByName(resourceSubFolder_SettingsImages + "." + "Beam_Clamp_2.png"); } }
        public static EmbeddedResource BeamClampRodExtension { get { return GetResourceByName(resourceSubFolder_SettingsImages + "." + "Beam_Clamp_Rod_Extension.png"); } }
        public static EmbeddedResource BeamTolerance { get { return GetResourceByName(resourceSubFolder_SettingsImages + "." + "Beam_Tolerance.png"); } }
        public static EmbeddedResource WeldBeamAttachment { get { return GetResourceByName(resourceSubFolder_SettingsImages + "." + "Weld_Beam_Attachment.png"); } }
        /// <summary>
        /// The HangersRender images are reached through their own sub-folder constant. Names such
        /// as "ClevisSheild" are used as they stand, because the lookup needs the exact embedded
        /// spelling.
        /// </summary>
        public static EmbeddedResource AdjustableSwivelRing { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "AdjustableSwivelRing.png"); } }
        public static EmbeddedResource Band { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "Band.png"); } }
        public static EmbeddedResource Clevis { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "Clevis.png"); } }
        public static EmbeddedResource ClevisInsulatedSaddle { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "ClevisInsulatedSaddle.png"); } }
        public static EmbeddedResource ClevisSheild { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "ClevisSheild.png"); } }
        public static EmbeddedResource J { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "J.png"); } }
        public static EmbeddedResource PipeConduitClamp { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "PipeConduitClamp.png"); } }
        public static EmbeddedResource PipeRoller { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "PipeRoller.png"); } }
        public static EmbeddedResource RoundStrap { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "RoundStrap.png"); } }
        public static EmbeddedResource FullStrap { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "FullStrap.png"); } }
        public static EmbeddedResource HalfStrap { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "HalfStrap.png"); } }
        public static EmbeddedResource Unistrut { get { return GetResourceByName(resourceSubFolder_HangersRender + "." + "Unistrut.png"); } }
        /// <summary>
        /// The remaining BrateRio images use the same sub-folder prefix as BraterioHangerWorks.
        /// </summary>
        public static EmbeddedResource DeckThicknessDeckOffset {get { return GetResourceByName(resourceSubFolder_BrateRio + "." + "DeckThicknessDeckOffset.png"); }}
        public static EmbeddedResource braterio_eng_powers_logo_small {get { return GetResourceByName(resourceSubFolder_BrateRio + "." + "braterio_eng_powers_logo_small.png"); }}
        public static EmbeddedResource HangerPlacement {get { return GetResourceByName(resourceSubFolder_BrateRio + "." + "HangerPlacement.png"); }}
        /// <summary>
        /// MergeTiers_32, SplitTier_32 and the toggle images carry "_32" in the property name only;
        /// their file names have no size suffix.
        /// </summary>
        public static EmbeddedResource MergeTiers_32 {get { return GetResourceByName(resourceSubFolder_BrateRio + "." + "MergeTiers.png"); }}
        public static EmbeddedResource SplitTier_32 {get { return GetResourceByName(resourceSubFolder_BrateRio + "." + "SplitTier.png"); }}
        public static EmbeddedResource ToggleBrace_32 {get { return GetResourceByName(resourceSubFolder_BrateRio + "." + "ToggleBrace.png"); }}
        public static EmbeddedResource ToggleStrut_32 {get { return GetResourceByName(resourceSubFolder_BrateRio + "." + "ToggleStrut.png"); }}
        /// <summary>
        /// "warning.png" is looked up at the top level of the Resources folder.
        /// </summary>
        public static EmbeddedResource Warning {get { return GetResourceByName("warning.png"); }}
        /// <summary>
        /// The AnchorShape images also sit directly in SettingsImages. They are written with
        /// interpolation instead of concatenation, and both forms produce identical names.
        /// </summary>
        public static EmbeddedResource AnchorShape_EmbedWood { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.AnchorShape_EmbedWood.png"); } }
        public static EmbeddedResource AnchorShape_EmbedMetal { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.AnchorShape_EmbedMetal.png"); } }
        public static EmbeddedResource AnchorShape_PostInstalled { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.AnchorShape_PostInstalled.png"); } }
        public static EmbeddedResource AnchorShape_WeldLug { get { return GetResourceByName($"{resourceSubFolder_SettingsImages}.AnchorShape_WeldLug.png"); } }

        #endregion
    }
}
