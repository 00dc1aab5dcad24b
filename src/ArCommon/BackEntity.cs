/*
 * Plain data classes that LitJson maps to and from JSON. Server replies wrap either a theme list
 * or a single theme, together with a message and a code. Each theme holds its image targets, its
 * buttons and a last-update stamp. The theme list is also the shape that is saved locally.
 */
using System;
using System.Collections.Generic;

namespace ArCommon
{
    public class BackEntity
    {
        public List<ThemeEntity> content
        {//内容
            get;
            set;
        }
        public String msg
        {//反馈信息
            get;
            set;
        }
        public int code
        {//反馈编码
            get;
            set;
        }
    }
    public class ThemeEntity
    {
        public List<TargetEntity> targets { get; set; }
        /// <summary>
        /// This stamp is compared numerically when saved themes are refreshed, and a larger value
        /// replaces the cached theme.
        /// </summary>
        public long last_update { get; set; }
        public List<BtnEntity> btns { set; get; }
        public String title { get; set; }
        public String code { set; get; }
    }

    public class ThemeListWrapper
    {
        public List<ThemeEntity> content
        {//内容
            get;
            set;
        }
        public String msg
        {//反馈信息
            get;
            set;
        }
        public int code
        {//反馈编码
            get;
            set;
        }
    }
    public class TargetEntity
    {
        public String img_path { get; set; }
        public String name { get; set; }
        public float x { get; set; }
        public float y { get; set; }
    }

    public class BtnEntity
    {
    }

    public class ThemeWrapper
    {
        public ThemeEntity content
        {//内容
            get;
            set;
        }
    }

}
