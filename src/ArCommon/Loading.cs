/*
 * Builds AR image targets from themes and binds each one to the tracker. At start it sizes three
 * top buttons, then loads the saved themes. Offline it builds them straight away; online it first
 * asks the server for current copies and writes them back when any has a later stamp. Each target
 * image is downloaded once into a file named from its URL and reused afterwards. A JSON theme
 * passed to SearchTarget is saved if its code is new, then shown with a tip.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using LitJson;
using EasyAR;
namespace ArCommon
{
    public class Loading : MonoBehaviour
    {
        /// <summary>
        /// Shared by all instances; each new target is placed count * 5 units along x from this
        /// object.
        /// </summary>
        public static int count = 0;
        public GameObject prefab;
        public TrackerBehaviour tracker;
        public Button Btn;
        public Button Btn2;
        public Button Btn3;

        public Transform tips;

        public static int screenWidth;
        public static int screenHeight;
        public static Transform MiddleParent;
        public static Transform MiddlePlane;
        public static Quaternion MiddleRotation;
        public static DeviceOrientation PreOrientation;
        public static String Code;

        // Use this for initialization
        void Awake()
        {
            // The target, video and capture folders must exist before Start downloads any target
            // image into them.
            Tools.CheckDirs();
        }
        void Start()
        {
            InitUI();
            LoadHistoryTargets();
        }
        private void InitUI()
        {
            screenWidth = Screen.width;
            screenHeight = Screen.height;
            // The button side scales with screen height against a 1920 pixel reference: at 1080
            // high, 1080 / 1920 * 150 = 84.375, which is cast to 84 pixels.
            int size = (int)(screenHeight / 1920f * 150);
            RectTransform rt = Btn.GetComponent<RectTransform>();
            rt.sizeDelta = new Vector2(size, size);
            // Positions set the button centre, so the button sits half a side in from the top
            // right corner; Btn2 takes the top left and Btn3 the top centre.
            rt.position = new Vector2(screenWidth - size / 2, screenHeight - size / 2);
            Btn.gameObject.SetActive(true);

            RectTransform rt2 = Btn2.GetComponent<RectTransform>();
            rt2.sizeDelta = new Vector2(size, size);
            rt2.position = new Vector2(size / 2, screenHeight - size / 2);
            Btn2.gameObject.SetActive(true);

            RectTransform rt3 = Btn3.GetComponent<RectTransform>();
            rt3.sizeDelta = new Vector2(size, size);
            rt3.position = new Vector2(screenWidth / 2, screenHeight - size / 2);
            Btn3.gameObject.SetActive(true);
        }
        private void LoadHistoryTargets()
        {
            List<ThemeEntity> data = Tools.LoadData();
            // Nothing is loaded when no saved file exists or the file holds no themes.
            if (data != null && data.Count > 0)
            {
                // Without a network the saved copies are built as they are; otherwise they are
                // refreshed from the server first.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    StartCoroutine(HistoryTargets(data));
                }
                else
                {
                    StartCoroutine(RequestHistoryTargets(data));
                }
            }
        }
        private IEnumerator RequestHistoryTargets(List<ThemeEntity> data)
        {
            StringBuilder builder = new StringBuilder();
            foreach (ThemeEntity theme in data)
            {
                // Codes are joined with a trailing bar, so codes A and B give "A|B|".
                builder.Append(theme.code).Append("|");
            }
            WWWForm form = new WWWForm();
            form.AddField("codes", builder.ToString());
            WWW w = new WWW("http://api.arserver.example/ar/album/many", form);
            yield return w;
            if (w.error != null)
            {
                Debug.LogError(w.error);
                // If the request fails, the saved themes are built instead, so targets still
                // appear.
                StartCoroutine(HistoryTargets(data));
            }
            else
            {
                ThemeListWrapper backEntity = JsonMapper.ToObject<ThemeListWrapper>(w.text);
                if (backEntity.content != null && backEntity.content.Count > 0)
                {
                    Hashtable table = new Hashtable();
                    foreach (ThemeEntity themeEntity in backEntity.content)
                    {
                        table.Add(themeEntity.code, themeEntity);
                        // Targets are built from the server copies here, not from the saved ones.
                        yield return unwrapTheme(themeEntity, false);
                    }

                    bool isUpdate = false;
                    for (int i = 0; i < data.Count; i++)
                    {
                        try
                        {
                            ThemeEntity themeEntity = data[i];
                            // A saved code that is absent from the reply gives null, so reading
                            // last_update throws; the catch logs it and leaves that entry as
                            // saved.
                            ThemeEntity updateEntity = (ThemeEntity)table[themeEntity.code];
                            // For example, a saved stamp of 100 and a server stamp of 120 make the
                            // server copy replace entry i; equal stamps keep the saved copy.
                            if (themeEntity.last_update < updateEntity.last_update)
                            {
                                isUpdate = true;
                                data[i] = updateEntity;
                            }
                        }
                        catch (Exception ex)
                        {
                            Debug.Log(ex.Message);
                        }
                    }
                    if (isUpdate)
                    {
                        // The file is rewritten only when at least one entry changed.
                        Tools.SaveData(data);
                    }

                }
            }
        }
        /// <summary>
        /// Fetches the full theme list and builds every target, polling each frame until the
        /// request finishes; the list is not stored.
        /// </summary>
        private IEnumerator RequestTargets()
        {
            WWW w = new WWW("http://api.arserver.example/ar/album/list");
            while (!w.isDone)
            {
                yield return new WaitForEndOfFrame();
            }
            if (w.error != null)
            {
                Debug.LogError(w.error);
                yield break;
            }
            ThemeListWrapper backEntity = JsonMapper.ToObject<ThemeListWrapper>(w.text);
            if (backEntity.content != null && backEntity.content.Count > 0)
            {
                foreach (ThemeEntity themeEntity in backEntity.content)
                {
                    yield return unwrapTheme(themeEntity, false);
                }
            }
        }
        private IEnumerator HistoryTargets(List<ThemeEntity> data)
        {
            foreach (ThemeEntity themeEntity in data)
            {
                yield return unwrapTheme(themeEntity, false);
            }
        }
        /// <summary>
        /// For each target, reuses the cached image file or downloads it. It then spawns the
        /// prefab, fills its ImageTargetLoading with path, name, size, theme code and buttons, and
        /// binds it to the tracker. When showTip is set, the tip is enabled after all targets are
        /// built.
        /// </summary>
        private IEnumerator unwrapTheme(ThemeEntity themeEntity, bool showTip)
        {
            if (themeEntity.targets != null && themeEntity.targets.Count > 0)
            {
                foreach (TargetEntity targetEntity in themeEntity.targets)
                {

                    String filePath = Tools.LocalTarget(targetEntity.img_path);
                    // On a download error no file is written, and the target is still created with
                    // this path.
                    if (!System.IO.File.Exists(filePath))
                    {
                        WWW imgW = new WWW(targetEntity.img_path);
                        yield return imgW;
                        if (imgW.error == null)
                            System.IO.File.WriteAllBytes(filePath, imgW.bytes);
                    }
                    Vector3 curPos = new Vector3(transform.position.x + count * 5, transform.position.y, transform.position.z);
                    GameObject obj = (GameObject)Instantiate(prefab, curPos, transform.rotation);
                    ImageTargetLoading tb = obj.GetComponent<ImageTargetLoading>();
                    tb.Storage = StorageType.Absolute;
                    tb.Path = filePath;
                    tb.Name = targetEntity.name;
                    tb.targetEntity = targetEntity;
                    tb.code = themeEntity.code;
                    tb.Size = new Vector2(targetEntity.x, targetEntity.y);
                    tb.ActiveTargetOnStart = true;
                    tb.Btns = themeEntity.btns;
                    tb.Bind(tracker);
                }
            }
            if (showTip)
                Tools.SetActive(tips.gameObject, true);
        }
        /// <summary>
        /// Parses a JSON object whose content is one theme. Unless a theme with the same non-null
        /// code is already saved, it appends the theme, saves the list and builds its targets with
        /// the tip shown.
        /// </summary>
        void SearchTarget(string message)
        {
            ThemeWrapper backEntity = JsonMapper.ToObject<ThemeWrapper>(message);
            List<ThemeEntity> data = Tools.LoadData();
            if (data == null)
            {
                data = new List<ThemeEntity>();
            }
            //是否存在该主题
            bool isHad = false;
            foreach (ThemeEntity themeEntity in data)
            {
                // Null codes never match, so a theme without a code is always appended.
                if (themeEntity.code != null && backEntity.content.code != null && themeEntity.code.Equals(backEntity.content.code))
                {
                    isHad = true;
                    break;
                }
            }
            if (!isHad)
            {
                data.Add(backEntity.content);
                Tools.SaveData(data);
                StartCoroutine(unwrapTheme(backEntity.content, true));
            }
        }
    }
}
