using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

namespace LUI
{

    /// <summary>
    /// Loads interface sprites from Data/Textures under the data folder and caches them by id,
    /// comparing ids by their string form so the int 5 and the string "5" share one entry.
    /// </summary>
    public class LUI_TextureLoader : MonoBehaviour
    {
        public static LUI_TextureLoader instance;
        public List<SpriteMetaData> spriteMetaDataList = new List<SpriteMetaData>();
        public List<LoadedTexture> loadedTextures = new List<LoadedTexture>();
        public List<WaitingForImage> waitingForImages = new List<WaitingForImage>();
        public Sprite missingIcon;

        void Awake()
        {
            // The instance is set before the missing-icon load, because the failed-load fallback
            // looks that icon up through the cache.
            instance = this;
            LoadMeta();

            // The missing icon is loaded at once with no image, so it is cached before any
            // background load can need it as a fallback.
            LoadTexture(null, "MissingIcon", true);
        }  

        void Start()
        {
        }

        void LoadMeta()
        {
            // This throws if the _meta.config file is absent, and Awake then stops before the
            // missing icon is loaded.
            string metaJson = File.ReadAllText(Application.dataPath + "/Data/Textures/_meta.config");
          SavedSprites savedSprites = JsonUtility.FromJson<SavedSprites>(metaJson);

            // Each entry pairs a sprite id with the stretchable border that overrides any border
            // passed in.
            spriteMetaDataList = savedSprites.spriteMetaDataList;
        }


        /// <summary>
        /// This method is used to load a sprite and have it returned.
        /// 
        /// Note that you can only replace sprites being used by images (you can replace the sprite with the same id (edit the file))
        /// </summary>
        public Sprite LoadSprite(object tex)
        {
            // An entry that is present but still loading does not count as cached; the sprite is
            // loaded again at once and a second entry is added under the same id.
            LoadedTexture loadedText = GetExistingTexture(tex);

            if(loadedText != null && loadedText.loaded == true)
            {
                return loadedText.sprite;
            }


            Vector4 borders = Vector4.zero;

            //Make sure the border is correctly set
            if (GetMeta(tex + "") != null)
            {
                borders = GetMeta(tex + "").border;
            }

            // The entry is added before the load so that LoadInstant can find it and mark it
            // loaded.
            loadedTextures.Add(new LUI_TextureLoader.LoadedTexture() { id = tex });
            return LoadInstant(null, tex, borders);
        }


        /// <summary>
        /// Sets an image texture to a sprite with an id.
        /// 
        /// </summary>
        public void LoadTexture(Image img, object tex)
        {
            LoadTexture(img, tex, false);
        }

        /// <summary>
        /// Sets an image texture to a sprite with an id.
        /// instant = load it instantly, freezes the game for a second if you load > 1 sprites instantly.
        /// </summary>
        public void LoadTexture(Image img, object tex, bool instant)
        {
            LoadTexture(img, tex, Vector4.zero, instant);
        }

        /// <summary>
        /// Sets an image texture to a sprite with an id.
        /// border = the one you can give takes priority over the one set by the _meta file.
        /// instant = load it instantly, freezes the game for a second if you load > 1 sprites instantly.
        /// </summary>
        public void LoadTexture(Image image, object tex, Vector4 border, bool instant)
        {
            if (instant)
            {
                // A border from the meta file wins over the one passed in, so the argument applies
                // only to ids that have no meta entry.
                Vector4 border1 = border;

                //Make sure the border is correctly set
                if (GetMeta(tex + "") != null)
                {
                    border1 = GetMeta(tex + "").border;
                }

                loadedTextures.Add(new LUI_TextureLoader.LoadedTexture() { id = tex });
                LoadInstant(image, tex, border1);
                return;
            }


            //If one of the current load coroutines are waiting for this image, remove it since it will be replaced
            foreach (WaitingForImage waiting in new List<WaitingForImage>(waitingForImages))
            {
                if (waiting.waiting)
                {
                    // This throws if an older waiting entry holds a null image, because Equals is
                    // called on it.
                    if (waiting.img.Equals(image))
                        waiting.waiting = false;
                }
            }

            waitingForImages.RemoveAll(x => x.waiting == false);



            // The image stays hidden until a sprite is assigned, so it never shows the old sprite
            // in the meantime.
            image.enabled = false;



            //Check if an image is already loaded, if so then just move on without a coroutine
            LUI_TextureLoader.LoadedTexture loadedText = GetExistingTexture(tex);
            if (loadedText != null)
            {
                if (loadedText.loaded)
                {
                    image.sprite = loadedText.sprite;
                    image.enabled = true;
                    return;
                }
                else {
                    // The texture is already loading, so the image just joins the waiting list and
                    // needs no second coroutine.
                    waitingForImages.Add(new WaitingForImage() { tex = tex, img = image, waiting = true });
                    return;
                }
            }


            Vector4 border2 = border;

            //Make sure the border is correctly set
            if (GetMeta(tex + "") != null)
            {
                border2 = GetMeta(tex + "").border;
            }

            // The cache entry is added before the coroutine starts, so later requests for the same
            // id wait on this load instead of starting another.
            loadedTextures.Add(new LUI_TextureLoader.LoadedTexture() { id = tex });
            waitingForImages.Add(new WaitingForImage() { tex = tex, img = image, waiting = true });
            StartCoroutine(Load(tex, border2, GetFilterMode(tex)));

        }

        FilterMode GetFilterMode(object tex)
        {
            return FilterMode.Bilinear;
        }


        public SpriteMetaData GetMeta(string id)
        {
            for (int i = 0; i < spriteMetaDataList.Count; i++)
            {
                if (spriteMetaDataList[i].id == id)
                {
                    return spriteMetaDataList[i];
                }
            }
            return null;
        }

        /// <summary>
        /// This load coroutine loads the texture and applies it in Update-time (sets it to the Image)
        /// </summary>
        IEnumerator Load(object tex, Vector4 border, FilterMode filterMode)
        {
            string fileData = "";

            if (tex is int)
            {
                // Int and string ids map to the same file name, for example 12 and "12" both load
                // 12.png.
                fileData = "file://" + Application.dataPath + "/Data/Textures/" + ((int)tex) + ".png";
            }
            else {
                fileData = "file://" + Application.dataPath + "/Data/Textures/" + ((string)tex) + ".png";
            }

            WWW www = new WWW(fileData);
            // The wait finishes after the file read has either succeeded or failed.
            yield return www;

            Rect rec = new Rect();


            try
            {
                // If the read fails, the rect stays empty and the error is only logged; the sprite
                // is still built from whatever texture WWW returns.
                rec = new Rect(0, 0, www.texture.width, www.texture.height);
            }
            catch
            {
                Debug.Log("Failed to load texture " + tex + ", error:" + www.error + "; url:" + www.url);
            }


            Texture2D tx = www.texture;
            tx.filterMode = filterMode;
            tx.wrapMode = TextureWrapMode.Clamp;
            tx.Apply();

            Sprite sp = Sprite.Create(tx, rec, new Vector2(0, 0), 100, 0, SpriteMeshType.FullRect, border);

            // Only the exact "404 Not Found" error text switches the sprite to the cached missing
            // icon.
            if (www.error == "404 Not Found")
            {
                sp = GetExistingTexture("MissingIcon").sprite;
            }








            // Every cache entry with this id is marked loaded, which covers duplicates added by
            // instant loads.
            for (int i = 0; i < loadedTextures.Count; i++)
            {
                if ((loadedTextures[i].id + "") == (tex + ""))
                {
                    loadedTextures[i].sprite = sp;
                    loadedTextures[i].loaded = true;
                }
            }

            for (int i = 0; i < waitingForImages.Count; i++)
            {
                if (waitingForImages[i].waiting == true && waitingForImages[i].tex.ToString() == tex.ToString())
                {
                    // An image destroyed while its load was pending is skipped, but its entry is
                    // still cleared.
                    if (waitingForImages[i].img != null)
                    {
                        waitingForImages[i].img.sprite = sp;
                        waitingForImages[i].img.enabled = true;
                    }
                    waitingForImages[i].waiting = false;
                }
            }
         }



        /// <summary>
        /// This load method loads the texture instantly (can freeze the game for a second if you load > 1 sprites instantly)
        /// </summary>
        Sprite LoadInstant(Image img, object tex, Vector4 border)
        {
            string fileData = "";

            if (tex is int)
            {
                fileData = "file://" + Application.dataPath + "/Data/Textures/" + ((int)tex) + ".png";
            }
            else
            {
                fileData = "file://" + Application.dataPath + "/Data/Textures/" + ((string)tex) + ".png";
            }

            // The WWW is read without waiting, so the whole file load blocks this frame.
            WWW www = new WWW(fileData);

            Rect rec = new Rect();

            try
            {
                rec = new Rect(0, 0, www.texture.width, www.texture.height);
            }
            catch { Debug.Log("Error loading texture " +fileData); }


            Texture2D tx = www.texture;
            tx.filterMode = FilterMode.Bilinear;
            tx.Apply();

            // Unlike background loads, this uses a Tight mesh and leaves the texture's default
            // wrap mode.
            Sprite sp = Sprite.Create(tx, rec, Vector2.zero, 100, 0, SpriteMeshType.Tight, border);



            if (img != null)
            {
                img.enabled = true;
                img.sprite = sp;
            }

            for (int i = 0; i < loadedTextures.Count; i++)
            {
                string id = "";

                // Null ids compare as the empty string here, so a null id matches a null request.
                if (loadedTextures[i].id != null) id = loadedTextures[i].id.ToString();
  
                string tex2 = "";

                if (tex != null) tex2 = tex.ToString();


                if (id == tex2)
                {
                    loadedTextures[i].sprite = sp;
                    loadedTextures[i].loaded = true;
                }
            }

            for (int i = 0; i < waitingForImages.Count; i++)
            {
                if (waitingForImages[i].waiting == true && waitingForImages[i].tex.ToString() == tex.ToString())
                {
                    if (waitingForImages[i].img != null)
                    {
                        waitingForImages[i].img.sprite = sp;
                        waitingForImages[i].img.enabled = true;
                    }
                    waitingForImages[i].waiting = false;
                }
            }



            return sp;
            
        }


        /// <summary>
        /// Returns the first cache entry whose id has the same string form, or null; a null id
        /// matches as the empty string.
        /// </summary>
        public LoadedTexture GetExistingTexture(object id)
        {
            for (int i = 0; i < loadedTextures.Count; i++)
            {
                string cachedId = "";

                if (loadedTextures[i].id != null) cachedId = loadedTextures[i].id.ToString();



                string wantedId = "";

                if (id != null) wantedId = id.ToString();



                if (cachedId == wantedId)
                {
                    return loadedTextures[i];
                }
            }
            return null;
        }

        [System.Serializable]
        public class SavedSprites
        {
            public List<SpriteMetaData> spriteMetaDataList = new List<SpriteMetaData>();
        }

        [System.Serializable]
        public class SpriteMetaData
        {
            public string id;
            public Vector4 border;
        }


        [System.Serializable]
        public class LoadedTexture
        {
            public object id;
            public Sprite sprite;
            public bool loaded;
        }

        [System.Serializable]
        public class WaitingForImage
        {
            public Image img;
            public object tex;
            public bool waiting;
        }



    }
}
