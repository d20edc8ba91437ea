/*
 * Runs the plugin as the game would and prints what it changed. It rebuilds the catalog, attaches
 * ProviTweaksPlugin to a live GameObject so the plugin starts, and prints the config path. It then
 * lists each named prefab's components with their own fields, the text values of six entity state
 * configurations, and how long a spawned phase 1 body stays in god mode.
 */
using System;
using System.IO;
using System.Linq;
using BepInEx;
using ProviTweaks;
using RoR2;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Example
{
    /// <summary>
    /// Plays the host: a new game start, the loader adding the plugin to a live GameObject, then each
    /// value a tweak sets, read from the catalog's assets, and one spawned phase 1 body.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            AssetCatalog.Load();
            // The catalog must be loaded first. Adding the component to a live object constructs
            // the plugin, which opens its config file, and then sends Awake and OnEnable.
            new GameObject("BepInEx_Manager").AddComponent<ProviTweaksPlugin>();
            Console.WriteLine("config: " + Path.GetFullPath(Path.Combine(Paths.ConfigPath, "com.Torrovio.ProviTweaks.cfg")));

            // Each entry is a 32-character catalog key, a space, then a label: Substring(0, 32)
            // gives the key and Substring(33) the label.
            string[] prefabs = { "49a36f2f5301b6d4c81788b564647653 phase 1", "7760f3431e7b28e4cb9db0fc8d596c34 phase 3", "321baa9bbc94f3a41a1e0d1c53faf14d phase 4", "7dca732a74031394280060323650cec2 shadow clone", "9ae8aed032df19a449a39553df1dd1d3 shadow clone lasor", "79b1ab93254bec7459befdb838c09aee gilded wurm laser", "b03cedc4247b68245a41b3a219d77082 gilded wurm orb", "f659b06778fd6174397fbaf44baf2484 malachite energy ball", "301aad72a0758474cad5ca864f9f4079 mine orb" };
            foreach (string prefab in prefabs)
            {
                Console.WriteLine(prefab.Substring(33) + ":");
                foreach (Component c in Load(prefab.Substring(0, 32)).GetComponents<Component>())
                {
                    Type t = c.GetType();
                    // Only public fields declared on the component's own type are printed, so
                    // inherited ones such as name and gameObject are left out.
                    Console.WriteLine("  " + t.Name + string.Concat(t.GetFields().Where(f => f.DeclaringType == t).Select(f => $" {f.Name}={f.GetValue(c)}")));
                }
            }
            foreach (string key in new[] { "87cb60f0d335f8142abdc70bd7da6858", "1a829e96fe9101d4ba6fd723b674f991", "51756521a12695b48b42ceca58712e71", "2af7311b34b9940428edc7c6630ef48c", "3c9674995c358654f8289f8017058c00", "cdb3ef2d24b3f35419f825a646c0e8bb" })
            {
                SerializedField[] fields = Addressables.LoadAssetAsync<EntityStateConfiguration>(key).WaitForCompletion().serializedFieldsCollection.serializedFields;
                Console.WriteLine($"entity state {key}: " + string.Join(", ", fields.Select(f => $"{f.fieldName} \"{f.fieldValue.stringValue}\"")));
            }

            HealthComponent spawned = UnityEngine.Object.Instantiate(Load("49a36f2f5301b6d4c81788b564647653")).GetComponent<HealthComponent>();
            Console.WriteLine("spawned phase 1: god mode " + spawned.godMode);
            // Stops after 50 steps (one second at 0.02 s each) or as soon as god mode is off. The
            // tests expect 13 steps, printed as 0.26 s.
            for (int step = 1; step <= 50 && spawned.godMode; step++)
            {
                Time.RunFixedStep();
                if (!spawned.godMode) Console.WriteLine($"god mode off after {step} fixed steps ({step * Time.fixedDeltaTime:0.00} s)");
            }
        }

        private static GameObject Load(string key)
        {
            return Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion();
        }
    }
}
