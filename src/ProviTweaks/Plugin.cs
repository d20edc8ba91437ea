/*
 * Reads six boolean settings at startup and, for each enabled one, edits loaded game assets in
 * place: components on boss and wurm body prefabs, a projectile prefab, and serialized
 * entity-state fields. The Get helpers load prefabs synchronously through Addressables, and the
 * static helpers apply one edit to one body object at a time. SneedUtils rewrites an entity-state
 * configuration field by name. RemoveGodModeAfterDelay is attached to bodies so that the god mode
 * they start with is cleared shortly after spawning.
 */
using BepInEx;
using BepInEx.Configuration;
using R2API.Utils;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace ProviTweaks
{
    [BepInPlugin("com.Torrovio.ProviTweaks", "ProviTweaks", "1.0.0")]
    public class ProviTweaksPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Hold the setting values read in Awake; each one's edit is applied there, once, when the
        /// value is true.
        /// </summary>
        public static bool buffDamage;
        public static bool freezeResist;
        public static bool nerfWurmHP;
        public static bool nerfPhase4HP;
        public static bool removePhaseSkips;
        public static bool buffProviMalachiteHoming;

        /// <summary>
        /// Each setting defaults to true and is bound, then applied at once. The edits change the
        /// loaded assets rather than spawned instances, so they affect bodies created from those
        /// assets afterwards, and a changed setting matters only when Awake runs again.
        /// </summary>
        private void Awake()
        {
            freezeResist = Config.Bind<bool>(new ConfigDefinition("Settings", "Freeze Resistance"), true, null).Value;
            if (freezeResist) FreezeResist();

            buffDamage = Config.Bind<bool>(new ConfigDefinition("Settings", "Buff Damage"), true, null).Value; 
            if (buffDamage) BuffDamage();

            buffProviMalachiteHoming = Config.Bind<bool>(new ConfigDefinition("Settings", "Consistent Malachite Energy Ball Homing"), true, null).Value;
            if (buffProviMalachiteHoming) MalachiteHoming();

            nerfWurmHP = Config.Bind<bool>(new ConfigDefinition("Settings", "Phase 2 - Nerf Wurm HP"), true, null).Value;
            if (nerfWurmHP) NerfWurmHP();

            nerfPhase4HP = Config.Bind<bool>(new ConfigDefinition("Settings", "Phase 4 - Nerf HP"), true, null).Value;
            if (nerfPhase4HP) NerfPhase4HP();

            removePhaseSkips = Config.Bind<bool>(new ConfigDefinition("Settings", "Remove Phase Skipping"), true , null).Value;
            if (removePhaseSkips) RemovePhaseSkips();
        }

        public GameObject GetProviPhase1()
        {
            // WaitForCompletion blocks until the asset is loaded, so every Get helper returns a
            // ready prefab during startup rather than a pending handle.
            return Addressables.LoadAssetAsync<GameObject>("49a36f2f5301b6d4c81788b564647653").WaitForCompletion();
        }

        
        public GameObject GetProviPhase3()
        {
            return Addressables.LoadAssetAsync<GameObject>("7760f3431e7b28e4cb9db0fc8d596c34").WaitForCompletion();
        }

        public GameObject GetProviPhase4()
        {
            return Addressables.LoadAssetAsync<GameObject>("321baa9bbc94f3a41a1e0d1c53faf14d").WaitForCompletion();
        }

        public GameObject GetProviShadowClone()
        {
            return Addressables.LoadAssetAsync<GameObject>("7dca732a74031394280060323650cec2").WaitForCompletion();
        }

        public GameObject GetProviShadowCloneLasor()
        {
            return Addressables.LoadAssetAsync<GameObject>("9ae8aed032df19a449a39553df1dd1d3").WaitForCompletion();
        }

        public GameObject GetGildedWurmLaser()
        {
            return Addressables.LoadAssetAsync<GameObject>("79b1ab93254bec7459befdb838c09aee").WaitForCompletion();
        }

        public GameObject GetGildedWurmOrb()
        {
            return Addressables.LoadAssetAsync<GameObject>("b03cedc4247b68245a41b3a219d77082").WaitForCompletion();
        }

        /// <summary>
        /// Covers three boss phases and the shadow clone; AddFreezeResist skips any body that
        /// already carries the component.
        /// </summary>
        void FreezeResist()
        {
            AddFreezeResist(GetProviPhase1());
            AddFreezeResist(GetProviPhase3());
            AddFreezeResist(GetProviPhase4());
            AddFreezeResist(GetProviShadowClone());
        }

        void MalachiteHoming()
        {
            ProvidenceMalachiteEnergyProjectileController energyBall = Addressables.LoadAssetAsync<GameObject>("f659b06778fd6174397fbaf44baf2484").WaitForCompletion().GetComponent<ProvidenceMalachiteEnergyProjectileController>();
            // 20f * 2f gives a turn speed of 40 once the ball activates.
            energyBall.turnSpeedAfterActivation = 20f * 2f;
        }

        /// <summary>
        /// Sets damage values across the boss phases, the clones, the wurms, the mine orb and
        /// several entity states. Entity-state values are passed as strings because SneedUtils
        /// writes them into the serialized string field.
        /// </summary>
        void BuffDamage()
        {
            GameObject phase4 = GetProviPhase4();

            GameObject shadow = GetProviShadowClone();
            CharacterBody shadowBody = shadow.GetComponent<CharacterBody>();
            // The per-level value is 20% of the base: 11 * 0.2 = 2.2.
            shadowBody.baseDamage = 11f;
            shadowBody.levelDamage = 11f * 0.2f;

            GameObject shadowLasor = GetProviShadowCloneLasor();
            CharacterBody shadowLasorBody = shadowLasor.GetComponent<CharacterBody>();
            shadowLasorBody.baseDamage = 11f;
            shadowLasorBody.levelDamage = 11f * 0.2f;

            // BuffMalachite checks for each controller type itself, so any of these bodies can be
            // passed to it.
            BuffMalachite(GetProviPhase1());
            BuffMalachite(GetProviPhase3());
            BuffMalachite(GetProviPhase4());
            BuffMalachite(phase4);
            BuffMalachite(shadow);
            BuffMalachite(shadowLasor);

            GameObject gildedOrb = GetGildedWurmOrb();
            gildedOrb.GetComponent<WormBodyPositions2>().meatballDamageCoefficient = 2.4f;
            // Each call edits the named field in one entity-state asset. The bool result is not
            // checked, so a field name that is not found leaves that asset unchanged without any
            // error.
            SneedUtils.SetAddressableEntityStateField("87cb60f0d335f8142abdc70bd7da6858", "damageCoefficient", "5");
            SneedUtils.SetAddressableEntityStateField("1a829e96fe9101d4ba6fd723b674f991", "damageCoefficient", "5");
            SneedUtils.SetAddressableEntityStateField("51756521a12695b48b42ceca58712e71", "damageCoefficient", "7");
            SneedUtils.SetAddressableEntityStateField("51756521a12695b48b42ceca58712e71", "projectileDamageCoefficient", "3.5");
            SneedUtils.SetAddressableEntityStateField("2af7311b34b9940428edc7c6630ef48c", "damageCoefficient", "7");
            SneedUtils.SetAddressableEntityStateField("2af7311b34b9940428edc7c6630ef48c", "projectileDamageCoefficient", "3.5");
            SneedUtils.SetAddressableEntityStateField("3c9674995c358654f8289f8017058c00", "damageCoefficient", "7");
            SneedUtils.SetAddressableEntityStateField("3c9674995c358654f8289f8017058c00", "projectileDamageCoefficient", "3.5");
            SneedUtils.SetAddressableEntityStateField("51756521a12695b48b42ceca58712e71", "desperationProjectileDamageCoefficient", "5");
            SneedUtils.SetAddressableEntityStateField("2af7311b34b9940428edc7c6630ef48c", "desperationProjectileDamageCoefficient", "5");

            GameObject gildedLasor = GetGildedWurmLaser();
            // 0.25 * 25 = 6.25.
            gildedLasor.GetComponent<WormBodyPositions2>().meatballDamageCoefficient = 0.25f * 25f;

            GameObject providentiaMineOrb = Addressables.LoadAssetAsync<GameObject>("301aad72a0758474cad5ca864f9f4079").WaitForCompletion();
            providentiaMineOrb.GetComponent<ProvidenceLocalMineController>().damageCoefficient = 8f;

            SneedUtils.SetAddressableEntityStateField("cdb3ef2d24b3f35419f825a646c0e8bb", "malachiteOrbDamageCoefficient", "2");
            SneedUtils.SetAddressableEntityStateField("cdb3ef2d24b3f35419f825a646c0e8bb", "lasorPillarDamageCoefficient", "5");

            ProvidenceFinalPhaseDamageAura damageAura = phase4.GetComponent<ProvidenceFinalPhaseDamageAura>();
            // 1 / 0.1 gives a value of 10.
            damageAura.hitFrequency = 1f / 0.1f;
        }

        /// <summary>
        /// Only lowers values: a base of 1500 becomes 1000, while 800 stays 800. levelMaxHealth is
        /// capped at 300 the same way.
        /// </summary>
        void NerfPhase4HP()
        {
            GameObject phase4 = GetProviPhase4();
            CharacterBody body = phase4.GetComponent<CharacterBody>();
            if (body.baseMaxHealth > 1000f) body.baseMaxHealth = 1000f;
            if (body.levelMaxHealth > 300f) body.levelMaxHealth = 300f;
        }

        void NerfWurmHP()
        {
            NerfGildedHP(GetGildedWurmOrb());
            NerfGildedHP(GetGildedWurmLaser());
        }

        /// <summary>
        /// Applied to both wurms and three boss phases, but not to the shadow clone bodies.
        /// </summary>
        void RemovePhaseSkips()
        {
            RemoveFifteenSecondSkip(GetProviPhase1());
            RemoveFifteenSecondSkip(GetGildedWurmOrb());
            RemoveFifteenSecondSkip(GetGildedWurmLaser());
            RemoveFifteenSecondSkip(GetProviPhase3());
            RemoveFifteenSecondSkip(GetProviPhase4());
        }

        /// <summary>
        /// The body gets at most one component of this kind, so repeated calls on the same body add
        /// nothing after the first.
        /// </summary>
        internal static void AddFreezeResist(GameObject bodyObject)
        {
            AlterBuffDuration[] buffDurations = bodyObject.GetComponents<AlterBuffDuration>();
            bool alreadyHasComponent = false;
            if (buffDurations != null)
            {
                for (int i = 0; i < buffDurations.Length; i++)
                {
                    AlterBuffDuration buffDuration = buffDurations[i];
                    // Matching on customName rather than on type lets other AlterBuffDuration
                    // components on the body stay, while still preventing a second copy of this
                    // one.
                    if (buffDuration && buffDuration.customName == "FreezeResistance")
                    {
                        alreadyHasComponent = true;
                        break;
                    }
                }
            }
            if (alreadyHasComponent) return;

            AlterBuffDuration freezeResistance = bodyObject.AddComponent<AlterBuffDuration>();
            freezeResistance.customName = "FreezeResistance";
            freezeResistance.durationScalar = 0.5f;
            freezeResistance.affectsFreeze = true;
            freezeResistance.affectsMidasTouch = true;
            freezeResistance.affectsStunStates = true;
        }

        /// <summary>
        /// A body may carry either controller, both or neither. Each controller that is present
        /// gets coefficient 2, and a body with neither is left as it is.
        /// </summary>
        internal static void BuffMalachite(GameObject bodyObject)
        {
            ProvidenceController providenceController = bodyObject.GetComponent<ProvidenceController>();
            if (providenceController)
            {
                providenceController.malachiteEnergyDamageCoefficient = 2f;
            }
            ProvidenceShadowCloneController shadowCloneController = bodyObject.GetComponent<ProvidenceShadowCloneController>();
            if (shadowCloneController)
            {
                shadowCloneController.malachiteEnergyDamageCoefficient = 2f;
            }
        }

        /// <summary>
        /// Caps health like NerfPhase4HP, but at 400 base and 120 per level; values that are
        /// already lower are kept.
        /// </summary>
        internal static void NerfGildedHP(GameObject bodyObject)
        {
            CharacterBody body = bodyObject.GetComponent<CharacterBody>();
            if (body.baseMaxHealth > 400f) body.baseMaxHealth = 400f;
            if (body.levelMaxHealth > 120f) body.levelMaxHealth = 120f;
        }

        /// <summary>
        /// Works in two steps: the health component is flagged to start in god mode, and the added
        /// RemoveGodModeAfterDelay clears godMode after its delay, which is 0.25 s by default.
        /// </summary>
        internal static void RemoveFifteenSecondSkip(GameObject bodyObject)
        {
            bodyObject.AddComponent<RemoveGodModeAfterDelay>();
            RoR2.HealthComponent hc = bodyObject.GetComponent<RoR2.HealthComponent>();
            hc.isDefaultGodMode = true;
        }
    }

    /// <summary>
    /// Unity adds a HealthComponent automatically if one is missing when this component is added.
    /// The component counts fixed ticks from enable and, once the delay is reached, clears godMode
    /// and disables itself.
    /// </summary>
    [RequireComponent(typeof(HealthComponent))]
    public class RemoveGodModeAfterDelay : MonoBehaviour
    {
        public float delay = 0.25f;
        private float stopwatch;

        private void OnEnable()
        {
            // Reset on each enable, so re-enabling the component restarts the full delay.
            this.stopwatch = 0f;
        }

        private void FixedUpdate()
        {
            this.stopwatch += Time.fixedDeltaTime;
            // With a fixed step of 0.02 s, 12 ticks reach 0.24 and the 13th reaches 0.26, the
            // first value at or past 0.25.
            if (this.stopwatch >= this.delay)
            {
                HealthComponent hc = GetComponent<HealthComponent>();
                if (hc)
                {
                    hc.godMode = false;
                }
                // Disabling stops FixedUpdate, so godMode is cleared only once until the component
                // is enabled again.
                this.enabled = false;
            }
        }
    }

    public static class SneedUtils
    {
        /// <summary>
        /// Loads the entity-state configuration synchronously and overwrites the string value of
        /// the first serialized field whose name matches exactly, then returns true. If no name
        /// matches, it returns false and leaves the asset unchanged.
        /// </summary>
        public static bool SetAddressableEntityStateField(string fullEntityStatePath, string fieldName, string value)
        {
            RoR2.EntityStateConfiguration esc = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<RoR2.EntityStateConfiguration>(fullEntityStatePath).WaitForCompletion();
            for (int i = 0; i < esc.serializedFieldsCollection.serializedFields.Length; i++)
            {
                if (esc.serializedFieldsCollection.serializedFields[i].fieldName == fieldName)
                {
                    esc.serializedFieldsCollection.serializedFields[i].fieldValue.stringValue = value;
                    return true;
                }
            }
            return false;
        }
    }
}
