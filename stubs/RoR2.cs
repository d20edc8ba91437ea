// Stand-in for the game: the components and fields the plugin touches, and the game's asset catalog
// under the keys the plugin loads, with made-up starting values.
using UnityEngine;
using UnityEngine.AddressableAssets;
using RoR2.Projectile;

namespace RoR2
{
    public class CharacterBody : MonoBehaviour
    {
        public float baseMaxHealth;
        public float levelMaxHealth;
        public float baseDamage;
        public float levelDamage;
    }

    public class HealthComponent : MonoBehaviour
    {
        public bool isDefaultGodMode;
        public bool godMode;

        private void Awake()
        {
            godMode = isDefaultGodMode;
        }
    }

    public class AlterBuffDuration : MonoBehaviour
    {
        public string customName;
        public float durationScalar = 1f;
        public bool affectsFreeze;
        public bool affectsMidasTouch;
        public bool affectsStunStates;
    }

    public class ProvidenceController : MonoBehaviour
    {
        public float malachiteEnergyDamageCoefficient;
    }

    public class ProvidenceShadowCloneController : MonoBehaviour
    {
        public float malachiteEnergyDamageCoefficient;
    }

    public class ProvidenceFinalPhaseDamageAura : MonoBehaviour
    {
        public float hitFrequency;
    }

    public class WormBodyPositions2 : MonoBehaviour
    {
        public float meatballDamageCoefficient;
    }

    public struct SerializedValue
    {
        public string stringValue;
    }

    public struct SerializedField
    {
        public string fieldName;
        public SerializedValue fieldValue;
    }

    public struct SerializedFieldCollection
    {
        public SerializedField[] serializedFields;
    }

    /// <summary>An entity state's settings, each field's value kept as text.</summary>
    public class EntityStateConfiguration : Object
    {
        /// <summary>
        /// In the game this class derives from ScriptableObject; here it derives straight from
        /// Object, which is all the catalog dictionary needs.
        /// </summary>
        public SerializedFieldCollection serializedFieldsCollection;
    }

    /// <summary>The game's asset catalog. Load() is a new game start: every asset afresh, an empty scene.</summary>
    public static class AssetCatalog
    {
        public static void Load()
        {
            Addressables.assets.Clear();
            GameObject.scene.Clear();
            foreach (string key in new[] { "49a36f2f5301b6d4c81788b564647653", "7760f3431e7b28e4cb9db0fc8d596c34", "321baa9bbc94f3a41a1e0d1c53faf14d" })
            {
                Body(key, 5000f, 1500f).AddComponent<ProvidenceController>().malachiteEnergyDamageCoefficient = 1.5f;
            }
            ((GameObject)Addressables.assets["321baa9bbc94f3a41a1e0d1c53faf14d"]).AddComponent<ProvidenceFinalPhaseDamageAura>().hitFrequency = 4f;
            foreach (string key in new[] { "7dca732a74031394280060323650cec2", "9ae8aed032df19a449a39553df1dd1d3" })
            {
                GameObject clone = Body(key, 800f, 240f);
                clone.GetComponent<CharacterBody>().baseDamage = 16f;
                clone.GetComponent<CharacterBody>().levelDamage = 3.2f;
                clone.AddComponent<ProvidenceShadowCloneController>().malachiteEnergyDamageCoefficient = 1.5f;
            }
            Body("79b1ab93254bec7459befdb838c09aee", 2100f, 630f).AddComponent<WormBodyPositions2>().meatballDamageCoefficient = 0.2f;
            Body("b03cedc4247b68245a41b3a219d77082", 2100f, 630f).AddComponent<WormBodyPositions2>().meatballDamageCoefficient = 1.2f;
            Asset("f659b06778fd6174397fbaf44baf2484").AddComponent<ProvidenceMalachiteEnergyProjectileController>().turnSpeedAfterActivation = 20f;
            Asset("301aad72a0758474cad5ca864f9f4079").AddComponent<ProvidenceLocalMineController>().damageCoefficient = 4f;
            State("87cb60f0d335f8142abdc70bd7da6858", "damageCoefficient");
            State("1a829e96fe9101d4ba6fd723b674f991", "damageCoefficient");
            State("51756521a12695b48b42ceca58712e71", "damageCoefficient", "projectileDamageCoefficient", "desperationProjectileDamageCoefficient");
            State("2af7311b34b9940428edc7c6630ef48c", "damageCoefficient", "projectileDamageCoefficient", "desperationProjectileDamageCoefficient");
            State("3c9674995c358654f8289f8017058c00", "damageCoefficient", "projectileDamageCoefficient");
            State("cdb3ef2d24b3f35419f825a646c0e8bb", "malachiteOrbDamageCoefficient", "lasorPillarDamageCoefficient");
        }

        private static GameObject Asset(string key)
        {
            GameObject asset = GameObject.Asset(key);
            Addressables.assets[key] = asset;
            return asset;
        }

        private static GameObject Body(string key, float baseMaxHealth, float levelMaxHealth)
        {
            GameObject body = Asset(key);
            CharacterBody c = body.AddComponent<CharacterBody>();
            c.baseMaxHealth = baseMaxHealth;
            c.levelMaxHealth = levelMaxHealth;
            body.AddComponent<HealthComponent>();
            return body;
        }

        private static void State(string key, params string[] fieldNames)
        {
            EntityStateConfiguration esc = new EntityStateConfiguration { name = key };
            esc.serializedFieldsCollection.serializedFields = new SerializedField[fieldNames.Length];
            for (int i = 0; i < fieldNames.Length; i++)
            {
                esc.serializedFieldsCollection.serializedFields[i].fieldName = fieldNames[i];
                esc.serializedFieldsCollection.serializedFields[i].fieldValue.stringValue = "1";
            }
            Addressables.assets[key] = esc;
        }
    }
}

namespace RoR2.Projectile
{
    public class ProvidenceMalachiteEnergyProjectileController : MonoBehaviour
    {
        public float turnSpeedAfterActivation;
    }

    public class ProvidenceLocalMineController : MonoBehaviour
    {
        public float damageCoefficient;
    }
}
