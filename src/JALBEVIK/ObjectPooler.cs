/*
 * Keeps reusable GameObjects per string tag and schedules particle effects from them. Awake
 * creates each configured pool as inactive children of this object. SpawnFromPool hands out the
 * first inactive instance and grows the pool by one when none is free, so an object goes back to
 * its pool simply by being deactivated. The static coroutines wait, spawn through the singleton
 * instance and place the effect; the tile ones also tint it with theme colors and the sprites that
 * Start loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace JALBEVIK
{
    public class ObjectPooler : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the static coroutines go through it, so Awake must have run before they
        /// start.
        /// </summary>
        public static ObjectPooler instance;

        [Serializable]
        public class Pool
        {
            public string tag;
            public GameObject prefab;
            public int size;
        }

        public List<Pool> pools;
        /// <summary>
        /// Maps each tag to every instance created for it, whether free or in use; the activation
        /// state marks which ones are free.
        /// </summary>
        public Dictionary<string, List<GameObject>> poolDictionary;

        public static Sprite[] sprites;

        void Awake()
        {
            instance = this;
            poolDictionary = new Dictionary<string, List<GameObject>>();
            // Each Pool entry becomes one list of size inactive instances; a tag repeated across
            // entries makes Dictionary.Add throw.
            foreach (Pool pool in pools)
            {
                List<GameObject> objectPool = new List<GameObject>();

                for (int i = 0; i < pool.size; i++)
                {
                    GameObject obj = Instantiate(pool.prefab, transform);
                    obj.SetActive(false);
                    objectPool.Add(obj);
                }
                poolDictionary.Add(pool.tag, objectPool);
            }
        }

        void Start()
        {
            // Eight break sprites, with name suffixes 0 to 7, that the tile-clear coroutines pick
            // from.
            sprites = new Sprite[8];
            for (int i = 0; i < 8; i++)
            {
                sprites[i] = Utilities.LoadSprite("particle_break_" + i);
                Utilities.Log(sprites[i].name);
            }
        }

        public GameObject SpawnFromPool(string tag)
        {
            if (!poolDictionary.ContainsKey(tag))
            {
                Debug.LogWarning("Pool with tag " + tag + " doesn't exist");
                return null;
            }

            GameObject objectSpawn = null;
            // Linear scan where the first inactive instance wins, so the cost of a spawn grows
            // with the pool's length.
            for (int i = 0; i < poolDictionary[tag].Count; i++)
            {
                
                if(!poolDictionary[tag][i].activeInHierarchy)
                {
                    objectSpawn = poolDictionary[tag][i];
                    objectSpawn.SetActive(true);

                    IPooledObject pooledObj = objectSpawn.GetComponent<IPooledObject>();
                    // Lets the component reset itself each time it is handed out, since a reused
                    // object keeps the state left from its earlier use.
                    if (pooledObj != null) pooledObj.OnObjectSpawn();

                    return objectSpawn;
                }
            }

            // Every instance is active, so one more is created and added to the pool before being
            // handed out.
            objectSpawn = AddObjectPool(GetPool(tag));
            objectSpawn.SetActive(true);

            IPooledObject pooledObj2 = objectSpawn.GetComponent<IPooledObject>();
            if (pooledObj2 != null) pooledObj2.OnObjectSpawn();

            return objectSpawn;
        }

        private GameObject AddObjectPool(Pool pool)
        {
            GameObject obj = Instantiate(pool.prefab, transform);
            obj.SetActive(false);
            // Keeps the configured size equal to the list length after the pool grows.
            pool.size++;
            poolDictionary[pool.tag].Add(obj);

            return obj;
        }

        Pool GetPool(string _tag)
        {
            foreach (Pool pool in pools)
            {
                // The first entry with the tag wins; the method returns null when none matches.
                if (pool.tag == _tag) return pool;
            }

            return null;
        }

        public static IEnumerator SpawnParticleClearTile(string key, Vector3 position, int shapeIdx, float delay)
        {
            yield return new WaitForSeconds(delay);
            GameObject obj = instance.SpawnFromPool(key);
            obj.transform.position = position;
            ParticleSystem particle = obj.GetComponent<ParticleSystem>();
            ParticleSystem particleDust = obj.transform.GetChild(1).GetComponent<ParticleSystem>();

            var particleMain = particleDust.main;
            // The dust effect is the second child. shapeIdx wraps by the number of tile colors, so
            // with 8 colors a shapeIdx of 9 uses index 1 for both the color and the sprite.
            particleMain.startColor = ThemeModeController.tileColors[shapeIdx % ThemeModeController.tileColors.Length];
            // Renderer.material gives this renderer its own material instance, so the texture swap
            // affects only this effect.
            particle.GetComponent<Renderer>().material.mainTexture = sprites[shapeIdx % ThemeModeController.tileColors.Length].texture;
        }

        public static IEnumerator SpawnParticleClearTileContinue(string key, Vector3 position, int shapeIdx, float delay)
        {
            yield return new WaitForSeconds(delay);
            // Runs the same steps as SpawnParticleClearTile.
            GameObject obj = instance.SpawnFromPool(key);
            obj.transform.position = position;
            ParticleSystem particle = obj.GetComponent<ParticleSystem>();
            ParticleSystem particleDust = obj.transform.GetChild(1).GetComponent<ParticleSystem>();

            var particleMain = particleDust.main;
            particleMain.startColor = ThemeModeController.tileColors[shapeIdx % ThemeModeController.tileColors.Length];
            particle.GetComponent<Renderer>().material.mainTexture = sprites[shapeIdx % ThemeModeController.tileColors.Length].texture;
        }

        public static IEnumerator SpawnParticleClearStar(string key, Vector3 position, float delay)
        {
            // Star effects get no tint or texture change; they are only positioned.
            yield return new WaitForSeconds(delay);
            GameObject obj = instance.SpawnFromPool(key);
            obj.transform.position = position;
        }
    }
}
