/*
 * Maps numeric page-type codes to the Chinese display labels used for them and defines the enums
 * for module placement, page kinds and site status. The dictionary is filled once by the static
 * constructor, and its keys match the PageType values, so a label can be found with
 * DicPageType[(int)PageType.Product].
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace SiteBuilder.Core
{
    public class Constants
    {
        /// <summary>
        /// Runs once, before the first use of any static member. Every PageType value needs a key
        /// here, or the dictionary indexer throws KeyNotFoundException for that value.
        /// </summary>
        static Constants()
        {
            DicPageType[1] = "网站首页";
            DicPageType[2] = "产品展示";
            DicPageType[3] = "文章系统(新闻)";
            DicPageType[4] = "下载频道";
            DicPageType[5] = "留言本";
            DicPageType[6] = "公司简介";
            DicPageType[7] = "联系方式";
            DicPageType[8] = "企业文化";
            DicPageType[9] = "组织结构";
            DicPageType[10] = "成长历程";
            DicPageType[11] = "资质证书";
            DicPageType[12] = "荣誉证书";
            DicPageType[13] = "人才招聘";
            // Codes 50 and above are the custom pages. The range 14–49 is left unused.
            DicPageType[50] = "自定义页头";
            DicPageType[51] = "自定义页尾";
            DicPageType[52] = "自定义首页";
            DicPageType[53] = "自定义欢迎页";
            DicPageType[99] = "自定义";
        }

        public enum ModuleLocation
        {
            Banner,
            Left,
            Right,
            Main,
            MainTop,
            MainBottom,
            MainLeft,
            MainRight,
            Bottom,
            /// <summary>
            /// As the last implicit member it has the value 9.
            /// </summary>
            Unknow
        }



        public enum PageType
        {
            Home = 1, //网站首页
            Product = 2, //产品展示
            Article = 3, //文章系统(新闻)
            Download = 4, //下载频道
            GuestBook = 5, //留言本
            Intro = 6, //公司简介
            ContactInfo = 7, //联系方式
            Culture = 8, //企业文化
            Histology = 9, //组织结构
            Growth = 10, //成长历程
            Qualification = 11, //资质证书
            Certificate = 12, //荣誉证书
            Jobs = 13, //人才招聘


            Top = 50, //自定义页头
            Foot = 51, //自定义页尾
            Index = 52, // 自定义首页
            WelCome = 53, // 自定义欢迎页
            Customize = 99 //自定义
        }

        public enum SiteStatus
        {
            /// <summary>
            /// The statuses carry explicit values 0–4, so they can be stored and compared as
            /// integers.
            /// </summary>
            未生效 = 0,
            试用中 = 1,
            试用停用 = 2,
            已生效 = 3,
            已停用 = 4
        }

        /// <summary>
        /// C# runs static field initializers before the body of the static constructor, so the
        /// dictionary exists when the constructor fills it. Readonly stops the field from being
        /// reassigned, but its entries can still be changed.
        /// </summary>
        public static readonly Dictionary<int, string> DicPageType = new Dictionary<int, string>();
    }
}
