/*
 * xUnit tests that start the plugin on the stub catalog and check what each tweak writes into
 * prefabs, entity state configurations and the config file. The catalog and the config folder are
 * static, so the constructor resets both and parallel runs are turned off. The helpers load by key
 * as the plugin does, so reads see the same instances the plugin edited.
 */
using System;
using System.IO;
using BepInEx;
using ProviTweaks;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ProviTweaks.Tests
{
    // Each test starts the plugin as the loader does, on a fresh catalog and a config folder of its own.
    public class PluginTests
    {
        const string Phase1 = "49a36f2f5301b6d4c81788b564647653";
        const string Phase3 = "7760f3431e7b28e4cb9db0fc8d596c34";
        const string Phase4 = "321baa9bbc94f3a41a1e0d1c53faf14d";
        const string ShadowClone = "7dca732a74031394280060323650cec2";
        const string ShadowCloneLasor = "9ae8aed032df19a449a39553df1dd1d3";
        const string WurmLaser = "79b1ab93254bec7459befdb838c09aee";
        const string WurmOrb = "b03cedc4247b68245a41b3a219d77082";

        private readonly string configFile;

        public PluginTests()
        {
            // A new folder per test means no config file exists yet, so the plugin writes its
            // defaults. This must be set before StartPlugin, since the plugin's base constructor
            // builds the file path from Paths.ConfigPath.
            Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "ProviTweaks.Tests", Guid.NewGuid().ToString());
            configFile = Path.Combine(Paths.ConfigPath, "com.Torrovio.ProviTweaks.cfg");
            // Reloading drops earlier tests' edits, because every load returns the catalog's one
            // shared instance for a key.
            AssetCatalog.Load();
        }

        static void StartPlugin()
        {
            new GameObject("BepInEx_Manager").AddComponent<ProviTweaksPlugin>();
        }

        static T Get<T>(string key) where T : Component
        {
            // Gives null when the prefab has no T, and throws for a key the catalog does not hold.
            return Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion().GetComponent<T>();
        }

        static string[] Values(string key)
        {
            return Array.ConvertAll(Addressables.LoadAssetAsync<EntityStateConfiguration>(key).WaitForCompletion().serializedFieldsCollection.serializedFields, f => f.fieldValue.stringValue);
        }

        [Fact]
        public void FirstStartWritesSixSettingsAndFalseTurnsOneTweakOff()
        {
            StartPlugin();
            string[] settings = { "Freeze Resistance", "Buff Damage", "Consistent Malachite Energy Ball Homing", "Phase 2 - Nerf Wurm HP", "Phase 4 - Nerf HP", "Remove Phase Skipping" };
            foreach (string setting in settings)
            {
                // With no file yet, each bound setting is written with its default, a bool as
                // lowercase true.
                Assert.Contains(setting + " = true", File.ReadAllLines(configFile));
            }

            // The catalog is fresh but the config file is the same one, so the second start reads
            // the edited setting back instead of writing defaults.
            AssetCatalog.Load();
            File.WriteAllText(configFile, File.ReadAllText(configFile).Replace("Buff Damage = true", "Buff Damage = false"));
            StartPlugin();
            // 16 is the catalog's starting damage, so the buff stayed off. Phase 4 health still
            // drops from 5000 to 1000, so the other tweaks stayed on.
            Assert.Equal(16f, Get<CharacterBody>(ShadowClone).baseDamage);
            Assert.Equal(1000f, Get<CharacterBody>(Phase4).baseMaxHealth);
        }

        [Fact]
        public void FreezeResistanceIsAddedOnceToEachBodyWhenStartedTwice()
        {
            StartPlugin();
            // The second start runs on prefabs that are already edited. Assert.Single fails if it
            // added a second AlterBuffDuration or none.
            StartPlugin();
            foreach (string key in new[] { Phase1, Phase3, Phase4, ShadowClone })
            {
                AlterBuffDuration a = Assert.Single(Addressables.LoadAssetAsync<GameObject>(key).WaitForCompletion().GetComponents<AlterBuffDuration>());
                Assert.Equal("FreezeResistance", a.customName);
                Assert.Equal(0.5f, a.durationScalar);
                Assert.True(a.affectsFreeze && a.affectsMidasTouch && a.affectsStunStates);
            }
        }

        [Fact]
        public void BuffDamageSetsEveryCoefficient()
        {
            StartPlugin();
            foreach (string key in new[] { ShadowClone, ShadowCloneLasor })
            {
                // Base damage goes from 16 to 11 and level damage from 3.2 to 2.2. Level damage is
                // compared to 5 decimals because 2.2 has no exact float.
                Assert.Equal(11f, Get<CharacterBody>(key).baseDamage);
                Assert.Equal(2.2f, Get<CharacterBody>(key).levelDamage, 5);
                Assert.Equal(2f, Get<ProvidenceShadowCloneController>(key).malachiteEnergyDamageCoefficient);
            }
            foreach (string key in new[] { Phase1, Phase3, Phase4 })
            {
                Assert.Equal(2f, Get<ProvidenceController>(key).malachiteEnergyDamageCoefficient);
            }
            // Orb meatballs go from 1.2 to 2.4 and laser meatballs from 0.2 to 6.25. The mine goes
            // from 4 to 8, and the aura's hit frequency from 4 to 10.
            Assert.Equal(2.4f, Get<WormBodyPositions2>(WurmOrb).meatballDamageCoefficient);
            Assert.Equal(6.25f, Get<WormBodyPositions2>(WurmLaser).meatballDamageCoefficient);
            Assert.Equal(8f, Get<ProvidenceLocalMineController>("301aad72a0758474cad5ca864f9f4079").damageCoefficient);
            Assert.Equal(10f, Get<ProvidenceFinalPhaseDamageAura>(Phase4).hitFrequency);
            // Every entity state field starts as "1". Each array holds the fields' new text in
            // catalog order.
            Assert.Equal(new[] { "5" }, Values("87cb60f0d335f8142abdc70bd7da6858"));
            Assert.Equal(new[] { "5" }, Values("1a829e96fe9101d4ba6fd723b674f991"));
            Assert.Equal(new[] { "7", "3.5", "5" }, Values("51756521a12695b48b42ceca58712e71"));
            Assert.Equal(new[] { "7", "3.5", "5" }, Values("2af7311b34b9940428edc7c6630ef48c"));
            Assert.Equal(new[] { "7", "3.5" }, Values("3c9674995c358654f8289f8017058c00"));
            Assert.Equal(new[] { "2", "5" }, Values("cdb3ef2d24b3f35419f825a646c0e8bb"));
        }

        [Fact]
        public void MalachiteHomingTurnSpeedIsForty()
        {
            StartPlugin();
            Assert.Equal(40f, Get<ProvidenceMalachiteEnergyProjectileController>("f659b06778fd6174397fbaf44baf2484").turnSpeedAfterActivation);
        }

        [Fact]
        public void WurmHealthIsCappedAndLowerValuesKept()
        {
            // Values already under the caps are set first, so the plugin must keep them. The laser
            // wurm's 2100 and 630 show the caps of 400 and 120.
            Get<CharacterBody>(WurmOrb).baseMaxHealth = 300f;
            Get<CharacterBody>(WurmOrb).levelMaxHealth = 90f;
            StartPlugin();
            Assert.Equal(400f, Get<CharacterBody>(WurmLaser).baseMaxHealth);
            Assert.Equal(120f, Get<CharacterBody>(WurmLaser).levelMaxHealth);
            Assert.Equal(300f, Get<CharacterBody>(WurmOrb).baseMaxHealth);
            Assert.Equal(90f, Get<CharacterBody>(WurmOrb).levelMaxHealth);
        }

        [Fact]
        public void Phase4HealthIsCapped()
        {
            StartPlugin();
            Assert.Equal(1000f, Get<CharacterBody>(Phase4).baseMaxHealth);
            Assert.Equal(300f, Get<CharacterBody>(Phase4).levelMaxHealth);
        }

        [Fact]
        public void SpawnedBodiesLoseGodModeAfterQuarterSecondAndTimerRestartsWhenEnabled()
        {
            StartPlugin();
            foreach (string key in new[] { Phase3, Phase4, WurmLaser, WurmOrb })
            {
                // Only these prefabs are checked for the flag. The phase 1 copy below starts in
                // god mode because the stub's HealthComponent.Awake copies isDefaultGodMode on
                // Instantiate.
                Assert.True(Get<HealthComponent>(key).isDefaultGodMode);
            }
            GameObject body = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<GameObject>(Phase1).WaitForCompletion());
            HealthComponent hc = body.GetComponent<HealthComponent>();
            // Instantiate copies only the prefab's components, so this is found only if the plugin
            // added it to the phase 1 prefab.
            RemoveGodModeAfterDelay delay = body.GetComponent<RemoveGodModeAfterDelay>();
            for (int round = 0; round < 2; round++)
            {
                Assert.True(hc.godMode);
                // Twelve steps of 0.02 s make 0.24 s and leave god mode on. The 13th step, at 0.26
                // s, turns it off and disables the delay component.
                for (int i = 0; i < 12; i++) Time.RunFixedStep();
                Assert.True(hc.godMode);
                Time.RunFixedStep();
                Assert.False(hc.godMode);
                Assert.False(delay.enabled);
                hc.godMode = true;
                // Turning a disabled behaviour on sends OnEnable, which must restart the timer for
                // the second round to take 13 steps again.
                delay.enabled = true;
            }
        }

        [Fact]
        public void SetEntityStateFieldChangesOnlyFirstMatchAndReportsMissingName()
        {
            const string key = "3c9674995c358654f8289f8017058c00";
            // The second field gets the same name as the first, so the test can see that only the
            // first match changes.
            Addressables.LoadAssetAsync<EntityStateConfiguration>(key).WaitForCompletion().serializedFieldsCollection.serializedFields[1].fieldName = "damageCoefficient";
            // An unknown field name returns false and leaves every value as it was.
            Assert.False(SneedUtils.SetAddressableEntityStateField(key, "noSuchField", "9"));
            Assert.Equal(new[] { "1", "1" }, Values(key));
            Assert.True(SneedUtils.SetAddressableEntityStateField(key, "damageCoefficient", "9"));
            Assert.Equal(new[] { "9", "1" }, Values(key));
        }
    }
}
