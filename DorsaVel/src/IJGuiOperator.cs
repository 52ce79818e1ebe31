/*
 * Contract a host supplies to DorsaVel: a default font, module prefabs by name, icon configuration
 * as LitJson data, tween definitions as strings, callback-based asset loading and shared
 * materials.
 */
using LitJson;
using UnityEngine;

namespace DorsaVel
{
    public interface IJGuiOperator
    {
        /// 默认字体
        Font Font { get; }
        /// 创建组件模块
        GameObject LoadGuiMoudle(string name);
        /// 加载图标配置
        JsonData LoadIconConfig();
        /// 加载补间动画
        string LoadTweener(string tweenName);
        /// 加载资源
        void LoadAsset(string assetName, string assetPath, System.Type type, System.Action<string, object> call);
        /// 灰材质
        Material GrayMaterial { get; }
        /// 遮罩材质
        Material HoleMaterial { get; }
        /// 矩形遮罩材质
        Material HoleRectMaterial { get; }
        /// 默认贴图材质
        Material DefaultTextureMaterial { get; }
    }
}
