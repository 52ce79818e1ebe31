using System.Collections.Generic;
using LitJson;
using Plugin;
using UnityEngine;

namespace DorsaVel
{
    /// <summary>
    /// The library's entry point: the game's operator (set by the game before widgets are used),
    /// the root, icon lookups from the operator's icon config, and module creation.
    /// </summary>
    public static class DorsaVelManager
    {
        public enum AnchorType
        {
            Center,
            TopLeft,
            Top,
            TopRight,
            Left,
            Right,
            BottomLeft,
            Bottom,
            BottomRight,
        }

        private static IJGuiOperator m_Operator;
        private static JsonData m_IconConfig;
        // 正在加载的图片与其名字; a late load only reaches an image still waiting for that name
        private static Dictionary<GUIImage, string> m_LoadingImages = new Dictionary<GUIImage, string>();

        public static IJGuiOperator Operator
        {
            get { return m_Operator; }
            set
            {
                m_Operator = value;
                m_IconConfig = null;
            }
        }

        public static DorsaVelRoot GuiRoot { get { return DorsaVelRoot.Inst; } }
        public static Font DefaultFont { get { return m_Operator.Font; } }
        public static Material GrayMaterial { get { return m_Operator.GrayMaterial; } }
        public static Material HoleMaterial { get { return m_Operator.HoleMaterial; } }
        public static Material HoleRectMaterial { get { return m_Operator.HoleRectMaterial; } }

        /// <summary>
        /// The icon config entry of a sprite name ({"path", "width", "height"}), read once; null
        /// for an empty or unknown name.
        /// </summary>
        private static JsonData GetIcon(string spriteName)
        {
            if (m_IconConfig == null)
            {
                m_IconConfig = m_Operator.LoadIconConfig();
            }
            if (string.IsNullOrEmpty(spriteName) || !m_IconConfig.Contains(spriteName))
            {
                return null;
            }
            return m_IconConfig[spriteName];
        }

        /// <summary>
        /// Starts loading the sprite of a known name onto the image and returns the name; an empty
        /// or unknown name returns "".
        /// </summary>
        public static string LoadImage(GUIImage image, string spriteName)
        {
            JsonData icon = GetIcon(spriteName);
            if (icon == null)
            {
                m_LoadingImages.Remove(image);
                return "";
            }
            m_LoadingImages[image] = spriteName;
            m_Operator.LoadAsset(spriteName, icon["path"].ToString(), typeof(Sprite), (name, asset) =>
            {
                string waiting;
                if (image != null && m_LoadingImages.TryGetValue(image, out waiting) && waiting == name)
                {
                    image.sprite = asset as Sprite;
                }
            });
            return spriteName;
        }

        public static float GetImageWidth(string spriteName)
        {
            JsonData icon = GetIcon(spriteName);
            return icon == null ? 0 : icon["width"].ToFloat();
        }

        public static float GetImageHeight(string spriteName)
        {
            JsonData icon = GetIcon(spriteName);
            return icon == null ? 0 : icon["height"].ToFloat();
        }

        public static void OnDestroyImage(GUIImage image)
        {
            m_LoadingImages.Remove(image);
        }

        public static void ChangeParent(Transform child, Transform parent)
        {
            child.SetParent(parent, false);
        }

        /// <summary>
        /// The nearest T on the transform or its parents, inactive ones included.
        /// </summary>
        public static T GetComponentInParent<T>(Transform tran) where T : Component
        {
            for (; tran != null; tran = tran.parent)
            {
                T comp = tran.GetComponent<T>();
                if (comp != null)
                {
                    return comp;
                }
            }
            return null;
        }

        public static JsonData GetTweener(string tweenerName)
        {
            return JsonMapper.ToObject(m_Operator.LoadTweener(tweenerName));
        }

        public static DorsaVelImage CreateImage(DorsaVelRect parent, string name)
        {
            return CreateMoudle<DorsaVelImage>("DorsaVelImage", parent, name);
        }

        public static DorsaVelText CreateText(DorsaVelRect parent, string name)
        {
            return CreateMoudle<DorsaVelText>("DorsaVelText", parent, name);
        }

        private static T CreateMoudle<T>(string moudleName, DorsaVelRect parent, string name) where T : DorsaVelRect
        {
            GameObject obj = Object.Instantiate(m_Operator.LoadGuiMoudle(moudleName));
            obj.name = name;
            T widget = obj.GetComponent<T>();
            ChangeParent(widget.CachedTran, parent.CachedTran);
            widget.OnMoudleInit();
            return widget;
        }
    }
}
