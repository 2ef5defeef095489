/*
 * Turns one server bulletin record into per-language bulletin objects and tells whether a bulletin
 * has expired. FromString reads the shared fields (guid, public_time, expired_time) once. It then
 * builds one object for each language block it finds, and all of them share that GUID and those
 * dates. Equality and hashing go by GUID alone. This lets the manager's List.Contains treat copies
 * of the same bulletin as one, and lets the manager match GUIDs to carry read state across
 * refreshes.
 */
using System.Collections.Generic;
using BRIREREL.Foundations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BRIREREL.Features
{
    public class BRIRERELBulletin
    {
        /// <summary>
        /// Only code in this assembly can set it. Equality and the hash code depend on it, so it
        /// should stay fixed once the object is in a list or dictionary.
        /// </summary>
        public string GUID { get; internal set; } // 公告唯一ID

        public string Title { get; set; } // 标题
        public string Content { get; set; } // 文本内容
        public string Link { get; set; } // 外链
        /// <summary>
        /// PublicDate is used only for ordering, newest first in the manager. ExpiredDate is
        /// compared in Expired against the current seconds since 1970.
        /// </summary>
        public ulong PublicDate { get; set; } // 发表时间
        public ulong ExpiredDate { get; set; } // 失效时间（过期时间）
        public COMMON.BRIRERELLanguageType Language { get; set; } // 当前语言

        /// <summary>
        /// FromString never fills this. The manager copies it from an older bulletin with the same
        /// GUID and saves it in its cache.
        /// </summary>
        public bool HasRead { get; set; } // 是否已经阅读过

        public BRIRERELBulletin(string guid)
        {
            GUID = guid;
        }

        /// <summary>
        /// Null or empty input gives an empty list. It throws if guid, public_time or expired_time
        /// is missing, if a time is not numeric, or if a language block lacks title or content; the
        /// manager catches this for each entry. For example,
        /// {"guid":"g1","public_time":"100","expired_time":"200","zh":{"title":"t","content":"c"}}
        /// gives one zh bulletin dated 100 to 200 with a null Link.
        /// </summary>
        public static List<BRIRERELBulletin> FromString(string data)
        {
            List<BRIRERELBulletin> bulletins = new List<BRIRERELBulletin>();
            if (!string.IsNullOrEmpty(data))
            {
                JObject jContent = (JObject)JsonConvert.DeserializeObject(data);
                string guid = jContent["guid"].ToString();
                string publicTime = jContent["public_time"].ToString();
                string expiredTime = jContent["expired_time"].ToString();
                ulong publicTick = ulong.Parse(publicTime);
                ulong expiredTick = ulong.Parse(expiredTime);

                // The cn and jp keys are mapped by hand to zh and ja. Other language blocks are
                // found by the enum-name loop below.
                var cnBulletin = jContent["cn"];
                if (cnBulletin != null)
                {
                    // The block is serialized again and parsed into a JObject so the indexer
                    // lookups below work on it. link is optional and stays null when it is absent.
                    JObject cnContent = (JObject)JsonConvert.DeserializeObject(cnBulletin.ToString());
                    var bulletin = new BRIRERELBulletin(guid);
                    bulletin.Language = COMMON.BRIRERELLanguageType.zh;
                    bulletin.Title = cnContent["title"].ToString();
                    bulletin.Content = cnContent["content"].ToString();
                    bulletin.PublicDate = publicTick;
                    bulletin.ExpiredDate = expiredTick;
                    if (cnContent["link"] != null)
                    {
                        bulletin.Link = cnContent["link"].ToString();
                    }

                    bulletins.Add(bulletin);
                }

                var jpBulletin = jContent["jp"];
                if (jpBulletin != null)
                {
                    JObject jpContent = (JObject)JsonConvert.DeserializeObject(jpBulletin.ToString());
                    var bulletin = new BRIRERELBulletin(guid);
                    bulletin.Language = COMMON.BRIRERELLanguageType.ja;
                    bulletin.Title = jpContent["title"].ToString();
                    bulletin.Content = jpContent["content"].ToString();
                    bulletin.PublicDate = publicTick;
                    bulletin.ExpiredDate = expiredTick;
                    if (jpContent["link"] != null)
                    {
                        bulletin.Link = jpContent["link"].ToString();
                    }

                    bulletins.Add(bulletin);
                }
                
                // Looks up a block keyed by each language enum member's name, so a key such as zh
                // gives a bulletin with Language zh. Keys that match no member are ignored.
                var languageTypes = System.Enum.GetValues(typeof(COMMON.BRIRERELLanguageType));
                foreach (COMMON.BRIRERELLanguageType type in languageTypes)
                {
                    var item = jContent[type.ToString()];
                    if (item != null)
                    {
                        JObject jContentItem = (JObject)JsonConvert.DeserializeObject(item.ToString());
                        if (jContentItem != null)
                        {
                            var bulletin = new BRIRERELBulletin(guid);
                            bulletin.Language = type;
                            bulletin.Title = jContentItem["title"].ToString();
                            bulletin.Content = jContentItem["content"].ToString();
                            bulletin.PublicDate = publicTick;
                            bulletin.ExpiredDate = expiredTick;
                            if (jContentItem["link"] != null)
                            {
                                bulletin.Link = jContentItem["link"].ToString();
                            }

                            bulletins.Add(bulletin);
                        }
                    }
                }
            }

            return bulletins;
        }

        /// <summary>
        /// Returns true once the current time in seconds reaches ExpiredDate. For example, with
        /// ExpiredDate 200 the bulletin is expired at time 200 but not at 199.
        /// </summary>
        public bool Expired()
        {
            var timeTick = BRIRERELHelper.TimeFrom1970InSeconds();
            if (timeTick >= ExpiredDate)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only the GUID is compared, so the zh and ja copies built from one record are equal to
        /// each other. The manager keeps them apart by storing each language in its own list.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BRIRERELBulletin)
            {
                var other = obj as BRIRERELBulletin;
                if (GUID == other.GUID)
                {
                    return true;
                }

                return false;
            }

            return false;
        }
        
        public override int GetHashCode()
        {
            return GUID.GetHashCode();
        }
    }
}
