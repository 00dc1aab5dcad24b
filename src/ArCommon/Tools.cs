/*
 * Static file helpers for the AR scene. They define fixed folders and a JSON file under the
 * persistent data path, and name downloaded images and videos after the MD5 hex of their URL. They
 * also save and load the theme list as one JSON line. CheckDirs must run before files are written
 * into the folders. SaveData and LoadData share one file, so a list written by one is read back by
 * the other.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
namespace ArCommon
{
    public class Tools : MonoBehaviour
    {
        public static String DIR_TARGETS = Application.persistentDataPath + Path.DirectorySeparatorChar + "targets";
        public static String DIR_VIDEOS = Application.persistentDataPath + Path.DirectorySeparatorChar + "videos";
        public static String DIR_CAPTURE = Application.persistentDataPath + Path.DirectorySeparatorChar + "captures";
        public static String FILE_JSON = Application.persistentDataPath + Path.DirectorySeparatorChar + "Json.txt";

        protected internal static Texture2D LoadTexture(string fileName)
        {
            // The first load only reveals the image size; the texture is then rebuilt at that size
            // as ARGB32 without mipmaps and loaded again.
            Texture2D texture = new Texture2D(0, 0);
            // fileName is relative to the persistent data path; a missing file or a read error
            // returns null.
            string path = Application.persistentDataPath + Path.DirectorySeparatorChar + fileName;
            try
            {
                if (File.Exists(path))
                {
                    byte[] bytes = File.ReadAllBytes(path);
                    texture.LoadImage(bytes);
                    texture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
                    texture.LoadImage(bytes);
                    Debug.Log("Exists");
                    return texture;
                }
                else
                {
                    Debug.Log("NotExists");
                    return null;
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
                return null;
            }

        }
        protected internal static String GenFileName()
        {
            StringBuilder builder = new StringBuilder();
            // The name is the day as yyyyMMdd, then the tick count, then .jpg; two calls within
            // the same tick give the same name.
            builder.Append(DateTime.Now.ToString("yyyyMMdd"));
            builder.Append(Environment.TickCount.ToString());
            builder.Append(".jpg");
            return builder.ToString();
        }

        /**
 * 检测文件夹体系
 */
        protected internal static void CheckDirs()
        {
            //检查文件夹
            CheckDir(DIR_TARGETS);
            CheckDir(DIR_VIDEOS);
            CheckDir(DIR_CAPTURE);
        }
        /**
         * 检测文件夹
        */
        protected internal static void CheckDir(String dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        /**
         * MD5加密任意字符串
         */
        protected internal static String MD5Encrypt(String input)
        {
            // Hashes the UTF-8 bytes of the input.
            return MD5Encrypt(input, new UTF8Encoding());
        }

        /**
         * MD5加密任意字符串
         */
        protected internal static String MD5Encrypt(String input, Encoding encode)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(encode.GetBytes(input));
            System.Text.StringBuilder sb = new System.Text.StringBuilder(32);
            for (int i = 0; i < hash.Length; i++)
            {

                // Each byte becomes two lowercase hex digits, so 10 gives "a", padded to "0a", and
                // the whole result is 32 characters.
                sb.Append(hash[i].ToString("x").PadLeft(2, '0'));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Type 1 puts the MD5 of the url in the targets folder with the url's own extension, and
        /// type 2 puts it in the videos folder with .mp4. Any other type gives a path that starts
        /// at the separator and has no extension.
        /// </summary>
        static String GetLocalPath(String url, int type)
        {
            StringBuilder strBuilder = new StringBuilder();
            if (type == 1)
            {
                //目标文件夹
                strBuilder.Append(DIR_TARGETS);
            }
            else if (type == 2)
            {
                //视频目录
                strBuilder.Append(DIR_VIDEOS);
            }
            strBuilder.Append(Path.DirectorySeparatorChar);
            // The same url always maps to the same file name, which is how downloaded images are
            // found again.
            strBuilder.Append(MD5Encrypt(url));

            if (type == 1)
            {
                // GetExtension keeps the dot, so a url ending in a.jpg gives ".jpg".
                string suffix = Path.GetExtension(url);
                strBuilder.Append(suffix);
            }
            else if (type == 2)
            {
                strBuilder.Append(".mp4");
            }
            return strBuilder.ToString();
        }
        /**
         * 目标识别物本地路径
         * @param url
         * @return
         */
        protected internal static String LocalTarget(String url)
        {
            return GetLocalPath(url, 1);
        }

        /**
         * 视频加载本地路径
         * @param url
         * @return
         */
        protected internal static String LocalVideo(String url)
        {
            return GetLocalPath(url, 2);
        }

        /**
         * 切换显示状态
         * @param gameObject
         * @param state
         */
        protected internal static void SetActive(GameObject gameObject, bool state)
        {
            if (gameObject == null)
            {
                return;
            }
            // SetActive is called only when the state actually differs.
            if (gameObject.activeSelf != state)
            {
                gameObject.SetActive(state);
            }
        }

        protected internal static void SaveData(List<ThemeEntity> data)
        {
            // CreateText overwrites any earlier file, so each save replaces the whole list.
            FileInfo file = new FileInfo(FILE_JSON);
            //创建文件
            StreamWriter sw = file.CreateText();
            String jsonStr = JsonMapper.ToJson(data);
            //write
            sw.WriteLine(jsonStr);
            sw.Close();
            //销毁
            sw.Dispose();
        }
        protected internal static List<ThemeEntity> LoadData()
        {
            StreamReader sr = null;
            try
            {
                // A missing or unreadable file returns null, the same as having no saved data.
                sr = File.OpenText(FILE_JSON);
            }
            catch (Exception)
            {
                return null;
            }
            string str = sr.ReadLine();
            Debug.Log(str);
            sr.Close();
            //销毁
            sr.Dispose();
            return JsonMapper.ToObject<List<ThemeEntity>>(str);
        }
    }
}
