/*
 * Loads and lists user-installed vehicle mods, which are .bussidvehicle files under BUSSID/Mods in
 * Android external storage, through a singleton asset loaded from Resources.
 * LoadInstalledVehicleNames scans that folder tree and fills installedVehicles with the base names
 * of files that ByteFile reads successfully. LoadVehicle takes an id of the form MOD_<name> and
 * finds the matching file. It deserializes the file's header into VehicleData and its content into
 * an MFModel, rebuilds the model with MFModelCreator, and wraps it as a preview object or as a
 * constructed NORLANIAVehicle. The nested SDCardRoot queries the current activity and the external
 * storage path through JNI and caches the strings it gets.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

using ModelFile;
using System;
using DeadMosquito.AndroidGoodies;

[CreateAssetMenu(fileName = "ModSystem", menuName = "BUSSID/ModSystem")]
public class ModSystem : ScriptableObject
{
    static ModSystem _I;

    /// <summary>
    /// Loads the asset named ModSystem from a Resources folder on first access and caches it. If no
    /// such asset exists it logs an error and returns null, and because _I stays null the next
    /// access tries the load again.
    /// </summary>
    public static ModSystem I {
        get
        {
            if (_I == null)
            {
                _I = Resources.Load<ModSystem>("ModSystem");
                if(_I == null)
                {
                    Debug.LogError("You must to create and fill ModSystem in Resources/ folder");
                }
            }

            return _I;
        }
    }

    /// <summary>
    /// The id needs more than four characters and must start with MOD_, so MOD_Bus returns true
    /// while MOD_ alone, an empty string or null return false. The comparison is case-sensitive, so
    /// mod_Bus returns false.
    /// </summary>
    public static bool IsModVehicleId(string id)
    {
        if (string.IsNullOrEmpty(id))
            return false;
        if (id.Length <= 4)
            return false;
        return id.Substring(0, 4) == "MOD_";
    }

    /// <summary>
    /// Both loading and listing use this folder under the external storage root.
    /// </summary>
    private static string GetInstalledModsFolderName()
    {//Hack for mod support
        return Path.Combine(AGEnvironment.ExternalStorageDirectoryPath, "BUSSID/Mods");
    }

    /// <summary>
    /// With forGameplay false it returns a preview object that has a livery texture component
    /// added. With true it returns the constructed vehicle's GameObject. It returns null when the
    /// file yields no header or content bytes, or when the model has no root objects.
    /// </summary>
    public static GameObject LoadVehicle(string id, bool forGameplay = false)
    {
        // Replace removes every MOD_ in the id, so MOD_Bus1 becomes Bus1 and the file sought is
        // Bus1.bussidvehicle. The first match under the mods folder is used; with no match the
        // root-folder path is used even though no file is there.
        string fileName = id.Replace("MOD_", string.Empty);
        // The installed list includes sub-folders, so the file is looked up there too.
        string path = Directory.GetFiles(GetInstalledModsFolderName(), fileName + ".bussidvehicle", SearchOption.AllDirectories).FirstOrDefault()
            ?? Path.Combine(GetInstalledModsFolderName(), fileName + ".bussidvehicle");

        MonoBehaviour.print("Loading mod vehicle: " + path);

        byte[] vehicleBytes = null;
        byte[] modelBytes = null;

        // The null check after this call reads the bytes set inside the callback, so it relies on
        // the callback having run before ReadFile returns. The header becomes the vehicle data and
        // the content becomes the model.
        ByteFile.ReadFile(path, true, true, (result, fh, header, content) =>
        {
            MonoBehaviour.print("Load result: " + result);
            vehicleBytes = header;
            modelBytes = content;
        });

        if(vehicleBytes != null && modelBytes != null)
        {
            VehicleData vehicleData = ByteSeriliazer.Deseriliaze<VehicleData>(vehicleBytes);
            MFModel model = ByteSeriliazer.Deseriliaze<MFModel>(modelBytes);

            // Each distinct shader name used by the model's materials is mapped to a shader found
            // in the build, with Standard as the fallback, so MFModelCreator can give every
            // material a shader. The override dictionary starts empty and the names come from a
            // HashSet, so Add meets no duplicate key.
            HashSet<string> shaderNames = model.GetShadersNames();
            Dictionary<string, Shader> shaders = MFModelCreator.CreateShaderOverrideSettings();

            Shader defaultShader = Shader.Find("Standard");
            foreach(string shaderName in shaderNames)
            {
                Shader shader = Shader.Find(shaderName);
                if(shader == null)
                {
                    MonoBehaviour.print("Shader: " + shaderName + " not found, used default");
                    shader = defaultShader;
                }
                
                shaders.Add(shaderName, shader);
            }

            MFModelCreator modelCreator = MFModelCreator.Create(model, shaders);

            // Only the model's root objects are in gameObjects, and the first of them becomes the
            // prefab below.
            if (modelCreator.gameObjects.Count == 0)
            {
                MonoBehaviour.print("Vehicle model loaded, but its empty");
                return null;
            }

            VehicleCreationContent content = new VehicleCreationContent();
            // An id such as MOD_Bus1 has no extension and passes through unchanged, so the content
            // name keeps the MOD_ prefix.
            content.name = Path.GetFileNameWithoutExtension(id);
            content.prefab = modelCreator.gameObjects.First().Value;
            content.usePrefabAsModel = true;
            
            content.vehicleData = vehicleData;

            // The true argument includes inactive children, so shadow receiving is turned off on
            // every mesh renderer under the prefab, hidden ones included.
            var meshRenderers = content.prefab.GetComponentsInChildren<MeshRenderer>(true);
            foreach (var meshRenderer in meshRenderers)
            {
                meshRenderer.receiveShadows = false;
            }

            if(!forGameplay)
            {
                var preview = NORLANIAVehicle.CreatePreview(content);
                var liveryTexture = preview.AddComponent<BusTextureModVehicle>();
                // Livery settings are copied onto the preview only when the vehicle data has a
                // _LiveryTexture part.
                if (vehicleData.parts.ContainsKey("_LiveryTexture"))
                {
                    vehicleData.parts["_LiveryTexture"].LoadObjectFields(liveryTexture);
                }
                return preview;
            }

            NORLANIAVehicle vehicleInScene = NORLANIAVehicle.Create(content);

            vehicleInScene.ConstructVehicle();
            vehicleInScene.UpdateLodVisibility(false, 1, false);

            vehicleInScene.GetComponentInChildren<BusTextureModVehicle>().CopyTextureNameFromVehicleLiveryData();

            // Texture names were stored lower-cased when the model was saved. _l_wiper_clear and
            // _r_wiper_clear become the left and right wiper masks on the rain-drop material copy.
            foreach (var texture in modelCreator.textures)
            {
                if (texture.Value.name == "_l_wiper_clear")
                {
                    vehicleInScene.wipers.rainDropMaterialCopy.SetTexture("_LWiperMask", texture.Value);
                }

                if (texture.Value.name == "_r_wiper_clear")
                {
                    vehicleInScene.wipers.rainDropMaterialCopy.SetTexture("_RWiperMask", texture.Value);
                }
            }

            Debug.Log("Vehicle import end");

            return vehicleInScene.gameObject;
        }
        else
        {
            Debug.Log("ERR: MOD Vehicle files not found!");
        }

        return null;
    }

    [System.Serializable]
    public class InstalledVehicle
    {
        public string fileName;
    }

    public int glassObjectsLayer = 1;
    public List<InstalledVehicle> installedVehicles;

    /// <summary>
    /// Rebuilds installedVehicles from scratch on each call. A missing mods folder is created
    /// first. If creating it throws, the list is left empty and the scan is skipped.
    /// </summary>
    public static void LoadInstalledVehicleNames()
    {
        var modFolder = GetInstalledModsFolderName();
        if (!Directory.Exists(modFolder))
        {
            try
            {
                Directory.CreateDirectory(modFolder);
            }catch(Exception e)
            {
                Debug.LogError("Error creating mods folder: " + e.Message);
                I.installedVehicles = new List<InstalledVehicle>();
                return;
            }
        }

        // Files in sub-folders are listed by base name only, and LoadVehicle's recursive search
        // resolves them. Two files with the same name in different folders give two entries with
        // the same fileName.
        string[] filesPaths = Directory.GetFiles(modFolder, "*.bussidvehicle", SearchOption.AllDirectories);
        
        I.installedVehicles = new List<InstalledVehicle>();

        foreach(string vehicleFile in filesPaths)
        {
            try
            {
                // A file is listed only when ReadFile reports Success, and other results are
                // logged. An exception from one file is caught so the remaining files are still
                // scanned.
                ByteFile.ReadFile(vehicleFile, false, false, (result, header, hd, cd) =>
                {
                    if (result == ByteFile.ReadResult.Success)
                    {
                        I.installedVehicles.Add(new InstalledVehicle()
                        {
                            fileName = Path.GetFileNameWithoutExtension(vehicleFile)
                        });
                    }else{
                        Debug.LogError("Error load MOD vehicle: " + result);
                    }
                });
            }catch
            {
                Debug.LogError("Error loading mod file: " + vehicleFile);
            }
        }
    }

    /// <summary>
    /// Wraps Android calls for the current activity, the package name and the external storage
    /// path. The two strings are cached after the first query.
    /// </summary>
    class SDCardRoot
    {
        private static string m_pkgName = null;

        public static AndroidJavaObject Activity
        {
            get
            {
                // A new AndroidJavaClass is created on each access, so the activity object itself
                // is not cached.
                var clazz = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject activity = clazz.GetStatic<AndroidJavaObject>("currentActivity");
                return activity;
            }
        }

        public static string CurrentPkgName
        {
            get
            {
                if (m_pkgName == null)
                {
                    m_pkgName = Activity.Call<string>("getPackageName");
                }
                return m_pkgName;
            }
        }

        private static string m_sdCardPath;
        public static string CurrentSDCardPath
        {
            get
            {
                if (m_sdCardPath == null)
                {
                    AndroidJavaClass clazz = new AndroidJavaClass("android.os.Environment");
                    // Calls Environment.getExternalStorageDirectory through raw JNI, then calls
                    // File.getPath on the result and copies the Java string into a C# string.
                    IntPtr methodID = AndroidJNI.GetStaticMethodID(clazz.GetRawClass(), "getExternalStorageDirectory", "()Ljava/io/File;");
                    IntPtr file = AndroidJNI.CallStaticObjectMethod(clazz.GetRawClass(), methodID, new jvalue[] { });

                    IntPtr methodGetPath = AndroidJNI.GetMethodID(AndroidJNI.GetObjectClass(file), "getPath", "()Ljava/lang/String;");
                    IntPtr pathObj = AndroidJNI.CallObjectMethod(file, methodGetPath, new jvalue[] { });
                    string pathStr = AndroidJNI.GetStringUTFChars(pathObj);

                    // The File and String local references are released once the path has been
                    // copied into managed memory.
                    AndroidJNI.DeleteLocalRef(file);
                    AndroidJNI.DeleteLocalRef(pathObj);

                    m_sdCardPath = pathStr;

                    Debug.Log("m_sdCardPath = " + m_sdCardPath);
                }
                return m_sdCardPath;
            }
        }
    }
}
