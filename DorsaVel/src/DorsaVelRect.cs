/*
 * Wraps one RectTransform as a UI element, passing layout properties, anchor and pivot presets,
 * reparenting, layout-component add/remove and DOTween tweens through to it. Pointer down, up and
 * click callbacks from the Unity EventSystem, plus drag calls, can first be passed on to objects
 * underneath via a raycast. They are then sent to a lazily created array of DorsaVelEvent slots
 * indexed by DorsaVelEventType. Update does the same each frame for the update and timer slots,
 * then calls OnUpdate. Handlers are registered through the Add* methods, which all go through
 * doAdd, and subclasses override SetAllDirty, RaycastTarget, OnUpdate and the destroy hooks.
 */
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using LitJson;

namespace DorsaVel
{
	/// <summary>
	/// Base for all screen elements: wraps one RectTransform and routes pointer, drag, update and
	/// timer callbacks to per-type DorsaVelEvent slots. Runs in edit mode too, so Update also fires
	/// in the editor.
	/// </summary>
	[ExecuteInEditMode]
	public class DorsaVelRect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
	{
		/// <summary>
		/// The GameObject that Activity, PassEvent and the layout and CanvasGroup helpers act on;
		/// it is only read here, so it has to be filled in the serialized data.
		/// </summary>
		[SerializeField]
		protected GameObject m_CachedObj;

		/// <summary>
		/// The RectTransform that every layout property, anchor helper and tween wrapper in this
		/// class reads or writes.
		/// </summary>
		[SerializeField]
		protected RectTransform m_CachedTran;

		public GameObject CachedObj
		{
			get
			{
				return m_CachedObj;
			}
		}
		public RectTransform CachedTran
		{
			get
			{
				return m_CachedTran;
			}
		}

		//------------------------------------------------------------------------
		internal virtual void OnToMoudleResources() { }

		internal virtual void OnToMoudleEditor() { }

		/// <summary>
		/// The base element reports false; overriding types can report true.
		/// </summary>
		internal virtual bool IsCanvas
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Stretches an element authored at or above the standard design size to the real root
		/// size, keeping any excess. Example: StandardWidth 1280, Width 1920, size.x 1300 gives
		/// 1920 + 20 = 1940; size.x 1279.5 gives 1920; a height below StandardHeight - 1 is left as
		/// is. SizeDelta, and with it SetAllDirty, is written only when at least one axis matched.
		/// </summary>
		internal virtual void OnMoudleInit()
		{
			var size = CachedTran.sizeDelta;
			var max = false;
			// The -1 lets a size up to one unit under the standard still count as full size.
			if (size.x >= DorsaVelManager.GuiRoot.StandardWidth - 1)
			{
				max = true;
				size.x = (size.x - DorsaVelManager.GuiRoot.StandardWidth > 0 ? DorsaVelManager.GuiRoot.Width + (size.x - DorsaVelManager.GuiRoot.StandardWidth) : DorsaVelManager.GuiRoot.Width);
			}
			if (size.y >= DorsaVelManager.GuiRoot.StandardHeight - 1)
			{
				max = true;
				size.y = (size.y - DorsaVelManager.GuiRoot.StandardHeight > 0 ? DorsaVelManager.GuiRoot.Height + (size.y - DorsaVelManager.GuiRoot.StandardHeight) : DorsaVelManager.GuiRoot.Height);
			}
			if (max)
			{
				SizeDelta = size;
			}
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// 复制tran的属性
		/// </summary>
		public void CopyRectFrom(RectTransform tran)
		{
			// Offsets are written first, but pivot, sizeDelta, anchors and anchoredPosition3D are
			// written after them, so the result matches the source's stored layout, plus scale and
			// rotation. The transform is written directly, so SetAllDirty is not called.
			m_CachedTran.offsetMax = tran.offsetMax;
			m_CachedTran.offsetMin = tran.offsetMin;
			m_CachedTran.pivot = tran.pivot;
			m_CachedTran.sizeDelta = tran.sizeDelta;
			m_CachedTran.anchorMax = tran.anchorMax;
			m_CachedTran.anchoredPosition3D = tran.anchoredPosition3D;
			m_CachedTran.anchorMin = tran.anchorMin;
			m_CachedTran.localScale = tran.localScale;
			m_CachedTran.localRotation = tran.localRotation;
		}

		/// <summary>
		/// 该节点名称
		/// </summary>
		public string Name
		{
			set
			{
				gameObject.name = value;
			}
			get
			{
				return gameObject.name;
			}
		}

		/// <summary>
		/// 设置激活
		/// </summary>
		public bool Activity
		{
			get
			{
				// True only when the object's own flag is set and every ancestor is active as
				// well.
				return CachedObj.activeSelf && CachedObj.activeInHierarchy;
			}
			set
			{
				// Compares against the object's own flag only, so nothing happens, including
				// SetAllDirty, when that flag already matches, even if a parent is inactive.
				if (CachedObj.activeSelf != value)
				{
					CachedObj.SetActive(value);
					SetAllDirty();
				}
			}
		}

		/// <summary>
		/// 设置position
		/// </summary>
		public Vector2 LocalPosition
		{
			get
			{
				// anchoredPosition is measured from the anchor reference point to the pivot, not
				// from the parent's origin.
				return CachedTran.anchoredPosition;
			}
			set
			{
				CachedTran.anchoredPosition = value;
			}
		}
		public Vector3 LocalPosition3D
		{
			get
			{
				return CachedTran.anchoredPosition3D;
			}
			set
			{
				CachedTran.anchoredPosition3D = value;
			}
		}
		public Vector3 LocalScale
		{
			get
			{
				return m_CachedTran.localScale;
			}
			set
			{
				m_CachedTran.localScale = value;
			}
		}
		public Quaternion LocalRotation
		{
			get
			{
				return m_CachedTran.localRotation;
			}
			set
			{
				m_CachedTran.localRotation = value;
			}
		}
		public Vector3 LocalEulerAngles
		{
			get
			{
				return m_CachedTran.localEulerAngles;
			}
			set
			{
				m_CachedTran.localEulerAngles = value;
			}
		}

		/// <summary>
		/// 设置position锚点
		/// </summary>
		public Vector2 AnchorMax
		{
			get
			{
				return CachedTran.anchorMax;
			}
			set
			{
				CachedTran.anchorMax = value;
			}
		}
		public Vector2 AnchorMin
		{
			get
			{
				return CachedTran.anchorMin;
			}
			set
			{
				CachedTran.anchorMin = value;
			}
		}

		/// <summary>
		/// UI的offset偏移
		/// </summary>
		public Vector2 OffsetMax
		{
			get
			{
				return CachedTran.offsetMax;
			}
			set
			{
				CachedTran.offsetMax = value;
			}
		}
		public Vector2 OffsetMin
		{
			get
			{
				return CachedTran.offsetMin;
			}
			set
			{
				CachedTran.offsetMin = value;
			}
		}
		public Vector2 Pivot
		{
			get
			{
				return CachedTran.pivot;
			}
			set
			{
				CachedTran.pivot = value;
			}
		}

		/// <summary>
		/// 获取大小
		/// </summary>
		public UnityEngine.Rect Rect
		{
			get
			{
				// Computed by Unity from anchors, sizeDelta and pivot, in local space.
				return CachedTran.rect;
			}
		}

		/// <summary>
		/// sizeDelta is the size beyond the anchor span, so it equals the visible size only when
		/// anchorMin equals anchorMax.
		/// </summary>
		public Vector2 SizeDelta
		{
			set
			{
				// Every write refreshes the element through SetAllDirty, even if the value is
				// unchanged.
				CachedTran.sizeDelta = value;
				SetAllDirty();
			}
			get
			{
				return CachedTran.sizeDelta;
			}
		}

		/// <summary>
		/// 获取父节点
		/// </summary>
		public DorsaVelRect Parent
		{
			// Caches the parent wrapper, and reads it again once the transform's parent has
			// changed. A parent without a DorsaVelRect, or no parent, yields null.
			get
			{
				if (m_Parent == null || m_Parent.CachedTran != CachedTran.parent)
				{
					m_Parent = CachedTran.parent != null ? CachedTran.parent.GetComponent<DorsaVelRect>() : null;
				}
				return m_Parent;
			}
			set
			{
				// Both branches reparent through DorsaVelManager.ChangeParent; null detaches to
				// the manager's handling of no parent.
				if (value != null)
				{
					DorsaVelManager.ChangeParent(CachedTran, value.CachedTran);
					SetAllDirty();
				}
				else
				{
					DorsaVelManager.ChangeParent(CachedTran, null);
					SetAllDirty();
				}
			}
		}
		/// <summary>
		/// Same as the Parent setter, but takes any Transform, including one without a
		/// DorsaVelRect.
		/// </summary>
		public void SetParent(Transform parent)
		{
			DorsaVelManager.ChangeParent(CachedTran, parent);
			SetAllDirty();
		}

		/// <summary>
		/// 屏幕位置转本地坐标
		/// </summary>
		public Vector2 ScreenPosToLocal(Vector2 screenPos)
		{
			Vector2 pos = Vector2.zero;
			// The result is in this rect's local space, with its pivot as the origin, seen through
			// the root canvas camera.
			RectTransformUtility.ScreenPointToLocalPointInRectangle(CachedTran, screenPos, DorsaVelRoot.Inst.RootCanvas.WorldCamera, out pos);
			return pos;
		}
		/// <summary>
		/// 世界坐标转屏幕坐标
		/// </summary>
		public Vector2 ScreenPos
		{
			get
			{
				// Projects the pivot's world position through the root canvas camera; the depth
				// component is dropped.
				var pos = DorsaVelRoot.Inst.RootCanvas.WorldCamera.WorldToScreenPoint(CachedTran.position);
				return new Vector2(pos.x, pos.y);
			}
		}

		public Vector2 RootCanvasPos
		{
			get
			{
				Vector2 pos = Vector2.zero;
				// Maps this element's screen position into the root canvas's local space, so
				// elements under different parents can be compared in one space.
				RectTransformUtility.ScreenPointToLocalPointInRectangle(DorsaVelRoot.Inst.RootCanvas.CachedTran, ScreenPos, DorsaVelRoot.Inst.RootCanvas.WorldCamera, out pos);
				return pos;
			}
		}

		/// <summary>
		/// position
		/// </summary>
		public void SetAnchor(DorsaVelManager.AnchorType anchorType)
		{
			// Sets both anchors to one point, so the element stops stretching with its parent.
			// Values are normalized parent coordinates, (0,0) bottom-left and (1,1) top-right.
			// anchoredPosition and sizeDelta keep their values, so the element moves to the new
			// anchor point. Any other value leaves the anchors untouched.
			switch (anchorType)
			{
			case DorsaVelManager.AnchorType.Center:
				{
					CachedTran.anchorMin = CachedTran.anchorMax = new Vector2(0.5f, 0.5f);
				}
				break;
			case DorsaVelManager.AnchorType.TopLeft:
				{
					CachedTran.anchorMin = CachedTran.anchorMax = new Vector2(0f, 1);
				}
				break;
			case DorsaVelManager.AnchorType.Top:
				{
					CachedTran.anchorMin = CachedTran.anchorMax = new Vector2(0.5f, 1);
				}
				break;
			case DorsaVelManager.AnchorType.TopRight:
				{
					CachedTran.anchorMin = CachedTran.anchorMax = Vector2.one;
				}
				break;
			case DorsaVelManager.AnchorType.Left:
				{
					CachedTran.anchorMin = CachedTran.anchorMax = new Vector2(0f, 0.5f);
				}
				break;
			case DorsaVelManager.AnchorType.Right:
				{
					CachedTran.anchorMin = CachedTran.anchorMax = new Vector2(1, 0.5f);
				}
				break;
			case DorsaVelManager.AnchorType.BottomLeft:
				{
					CachedTran.anchorMin = CachedTran.anchorMax = Vector2.zero;
				}
				break;
			case DorsaVelManager.AnchorType.Bottom:
				{
					CachedTran.anchorMin = CachedTran.anchorMax = new Vector2(0.5f, 0);
				}
				break;
			case DorsaVelManager.AnchorType.BottomRight:
				{
					CachedTran.anchorMin = CachedTran.anchorMax = new Vector2(1, 0);
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// 设置中心点
		/// </summary>
		public void SetPivot(DorsaVelManager.AnchorType anchorType)
		{
			// Same mapping as SetAnchor. With anchoredPosition unchanged, the rect shifts
			// visually. For example, a 100x50 rect going from Center to TopLeft moves 50 right and
			// 25 down.
			switch (anchorType)
			{
			case DorsaVelManager.AnchorType.Center:
				{
					CachedTran.pivot = new Vector2(0.5f, 0.5f);
				}
				break;
			case DorsaVelManager.AnchorType.TopLeft:
				{
					CachedTran.pivot = new Vector2(0f, 1);
				}
				break;
			case DorsaVelManager.AnchorType.Top:
				{
					CachedTran.pivot = new Vector2(0.5f, 1);
				}
				break;
			case DorsaVelManager.AnchorType.TopRight:
				{
					CachedTran.pivot = Vector2.one;
				}
				break;
			case DorsaVelManager.AnchorType.Left:
				{
					CachedTran.pivot = new Vector2(0f, 0.5f);
				}
				break;
			case DorsaVelManager.AnchorType.Right:
				{
					CachedTran.pivot = new Vector2(1, 0.5f);
				}
				break;
			case DorsaVelManager.AnchorType.BottomLeft:
				{
					CachedTran.pivot = Vector2.zero;
				}
				break;
			case DorsaVelManager.AnchorType.Bottom:
				{
					CachedTran.pivot = new Vector2(0.5f, 0);
				}
				break;
			case DorsaVelManager.AnchorType.BottomRight:
				{
					CachedTran.pivot = new Vector2(1, 0);
				}
				break;
			default:
				break;
			}
		}

		/// <summary>
		/// 更新界面显示
		/// </summary>
		public virtual void SetAllDirty()
		{
		}

		/// <summary>
		/// 设置大小
		/// </summary>
		public virtual void SetNativeSize()
		{
			// The base size is the root GUI size, which makes the element full screen; the write
			// goes through SizeDelta, so SetAllDirty fires.
			SizeDelta = DorsaVelManager.GuiRoot.Size;
		}
		public virtual void SetFullSize(int addSize = 0)
		{
			// addSize is added to both axes: a root of 1920x1080 with addSize 10 gives 1930x1090,
			// and a negative value shrinks it.
			SizeDelta = (addSize == 0) ? DorsaVelManager.GuiRoot.Size : DorsaVelManager.GuiRoot.Size + new Vector2(addSize, addSize);
		}

		//------------------------------------------------------------------------
		/// <summary>
		/// 更新
		/// </summary>
		protected virtual void OnUpdate()
		{
		}

		/// <summary>
		/// 删除
		/// </summary>
		public void Destroy()
		{
			// BeforeDestroy runs while the object still exists. DestroyImmediate removes it and
			// its children at once. AfterDestroy then runs on a destroyed component, so an
			// override there can rely only on managed fields, not on the GameObject or its
			// components.
			BeforeDestroy();
			DestroyImmediate(gameObject);
			AfterDestroy();
		}
		protected virtual void BeforeDestroy()
		{

		}
		protected virtual void AfterDestroy()
		{
		}

		public void DestroyChildren()
		{
			if (m_CachedTran.childCount > 0)
			{
				// DestroyImmediate detaches the child at once, so index 0 is always the next one
				// and the count drops each pass. Children with a DorsaVelRect go through Destroy
				// so their hooks run.
				while (transform.childCount > 0)
				{
					Transform tran = transform.GetChild(0);
					var rect = tran.GetComponent<DorsaVelRect>();
					if (rect != null)
					{
						rect.Destroy();
					}
					else
					{
						DestroyImmediate(tran.gameObject);
					}
				}
			}
		}

		/// <summary>
		/// 射线接收
		/// </summary>
		public virtual bool RaycastTarget
		{
			// In the base class writes are ignored and reads return false; the Add* methods set it
			// to true, which only has effect where it is overridden.
			set { }
			get { return false; }
		}

		//------------------------------------------------------------------------
		private void OnPress(DorsaVelPressData data)
		{
			// One press, down or up, is sent to the OnPress, OnButton and OnClick slots in that
			// order, each only if present and enabled. The bool in DorsaVelPressData tells down
			// from up.
			if (m_Events != null)
			{
				// m_Events is indexed by DorsaVelEventType constants, so the array must be sized
				// to DorsaVelEventType.Max, as doAdd does.
				DorsaVelEvent jev = m_Events[DorsaVelEventType.OnPress];
				if (jev != null && jev.Enabled)
				{
					jev.OnPress(data);
				}

				jev = m_Events[DorsaVelEventType.OnButton];
				if (jev != null && jev.Enabled)
				{
					jev.OnPress(data);
				}

				jev = m_Events[DorsaVelEventType.OnClick];
				if (jev != null && jev.Enabled)
				{
					jev.OnPress(data);
				}
			}
		}
		public void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData)
		{
			// Objects underneath get the event before this element's own handlers run.
			if (m_EventPenetrateDepth > 0)
			{
				PassEvent(eventData, ExecuteEvents.pointerClickHandler);
			}

			if (m_Events != null)
			{
				// Clicks reach only the OnButton and OnClick slots, not OnPress; each gets its own
				// DorsaVelPressData.
				DorsaVelEvent jev = m_Events[DorsaVelEventType.OnButton];
				if (jev != null && jev.Enabled)
				{
					jev.OnClick(new DorsaVelPressData(eventData.position, false));
				}
				jev = m_Events[DorsaVelEventType.OnClick];
				if (jev != null && jev.Enabled)
				{
					jev.OnClick(new DorsaVelPressData(eventData.position, false));
				}
			}
		}
		public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (m_EventPenetrateDepth > 0)
			{
				PassEvent(eventData, ExecuteEvents.pointerDownHandler);
			}

			// true marks the pointer going down; OnPointerUp sends false.
			OnPress(new DorsaVelPressData(eventData.position, true));
		}
		public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
		{
			if (m_EventPenetrateDepth > 0)
			{
				PassEvent(eventData, ExecuteEvents.pointerUpHandler);
			}

			OnPress(new DorsaVelPressData(eventData.position, false));
		}
		/// <summary>
		/// The class does not implement IDragHandler, so this runs only when other code calls it.
		/// </summary>
		public void OnPointerDrag(PointerEventData eventData)
		{
			if (m_EventPenetrateDepth > 0)
			{
				PassEvent(eventData, ExecuteEvents.dragHandler);
			}

			if (m_Events != null)
			{
				DorsaVelEvent jev = m_Events[DorsaVelEventType.OnDrag];
				if (jev != null && jev.Enabled)
				{
					jev.OnDrag(new DorsaVelDragData(eventData.position, eventData.delta));
				}
			}
		}
		protected void PassEvent<T>(PointerEventData data, ExecuteEvents.EventFunction<T> function)
			where T : IEventSystemHandler
		{
			// Raycasts everything under the pointer and runs the handler on up to
			// m_EventPenetrateDepth hits other than this object, in the order returned. Every
			// executed hit counts, even one with no matching handler. For example, with depth 2
			// and hits [self, label, button], label and button both receive the event.
			var results = new List<UnityEngine.EventSystems.RaycastResult>();
			EventSystem.current.RaycastAll(data, results);
			if (results.Count > 0)
			{
				var cnt = m_EventPenetrateDepth;
				foreach (var item in results)
				{
					// Only this exact object is skipped, so its own children that were hit are
					// counted and executed.
					if (item.gameObject != CachedObj)
					{
						ExecuteEvents.Execute(item.gameObject, data, function);
						--cnt;
						if (cnt <= 0)
						{
							break;
						}
					}
				}
			}
		}
		/// <summary>
		/// 0 turns pass-through off; being non-serialized, it starts at 0 again on load or when
		/// cloned.
		/// </summary>
		[NonSerialized]
		protected int m_EventPenetrateDepth = 0;
		public int EventPenetrateDepth
		{
			set
			{
				m_EventPenetrateDepth = value;
			}
			get
			{
				return m_EventPenetrateDepth;
			}
		}

		//------------------------------------------------------------------------
		[NonSerialized]
		protected DorsaVelRect m_Parent = null;
		/// <summary>
		/// Null until the first Add* call, then one slot per DorsaVelEventType up to Max. It is not
		/// serialized, so a loaded or instantiated copy has no handlers.
		/// </summary>
		[NonSerialized]
		protected DorsaVelEvent[] m_Events = null;

		//------------------------------------------------------------------------
		private void Update()
		{
			// With ExecuteInEditMode this also runs in the editor. The OnUpdate and OnTime slots
			// both get Update every frame; their own classes decide when to fire.
			if (m_Events != null)
			{
				DorsaVelEvent jev = m_Events[DorsaVelEventType.OnUpdate];
				if (jev != null && jev.Enabled)
				{
					jev.Update();
				}

				jev = m_Events[DorsaVelEventType.OnTime];
				if (jev != null && jev.Enabled)
				{
					jev.Update();
				}
			}

			// Called every frame, whether or not any event slot exists.
			OnUpdate();
		}

		//----
		protected static T_C doAdd<T_C>(int index, DorsaVelRect widget, Action<DorsaVelRect, object, DorsaVelEventData> call, object arg = null, float param = -1f)
			where T_C : DorsaVelEvent, new()
		{
			if (widget != null)
			{
				// Creates the slot array on first use. The existing slot object is reused when it
				// is already a T_C, and otherwise replaced. Set then overwrites callback, owner,
				// arg and param, so a second handler of the same kind replaces the first rather
				// than adding to it. A null widget makes this return null.
				T_C obj = null;
				if (widget.m_Events == null)
				{
					widget.m_Events = new DorsaVelEvent[DorsaVelEventType.Max];
					obj = new T_C();
					widget.m_Events[index] = obj;
				}
				else
				{
					obj = widget.m_Events[index] as T_C;
					if (obj == null)
					{
						obj = new T_C();
						widget.m_Events[index] = obj;
					}
				}

				obj.Set(call, widget, arg, param);
				return obj;
			}

			return null;
		}

		/// <summary>
		/// Each pointer-driven Add* turns RaycastTarget on so the element can receive pointer
		/// events.
		/// </summary>
		public DorsaVelEvent AddOnPress(Action<DorsaVelRect, object, DorsaVelEventData> call, object arg = null)
		{
			RaycastTarget = true;
			return doAdd<DorsaVelOnPress>(DorsaVelEventType.OnPress, this, call, arg);
		}
		public DorsaVelEvent AddOnClick(Action<DorsaVelRect, object, DorsaVelEventData> call, object arg = null)
		{
			RaycastTarget = true;
			return doAdd<DorsaVelOnClick>(DorsaVelEventType.OnClick, this, call, arg);
		}
		public DorsaVelEvent AddOnButton(Action<DorsaVelRect, object, DorsaVelEventData> call, object arg = null, float param = 0.9f)
		{
			RaycastTarget = true;
			// param defaults to 0.9 here and is handed to the slot's Set unchanged.
			return doAdd<DorsaVelOnButton>(DorsaVelEventType.OnButton, this, call, arg, param);
		}
		public DorsaVelEvent AddOnDrag(Action<DorsaVelRect, object, DorsaVelEventData> call, object arg = null)
		{
			// The existing comment below explains why DorsaVelDragComponent.Add comes before
			// doAdd.
			RaycastTarget = true;
			// Drag events arrive through DorsaVelDragComponent, which is added before the handler
			// is registered.
			DorsaVelDragComponent.Add(this);
			return doAdd<DorsaVelOnDrag>(DorsaVelEventType.OnDrag, this, call, arg);
		}
		public DorsaVelEvent AddOnUpdate(Action<DorsaVelRect, object, DorsaVelEventData> call, object arg = null, float spaceTime = 1f)
		{
			// Frame-driven slots leave RaycastTarget alone; spaceTime and delayTime arrive in the
			// slot as param.
			return doAdd<DorsaVelOnUpdate>(DorsaVelEventType.OnUpdate, this, call, arg, spaceTime);
		}
		public DorsaVelEvent AddOnTime(Action<DorsaVelRect, object, DorsaVelEventData> call, object arg = null, float delayTime = 1f)
		{
			return doAdd<DorsaVelOnTime>(DorsaVelEventType.OnTime, this, call, arg, delayTime);
		}

		//------------------------------------------------------------------------
		//-----
		public void DelGridLayoutGroup()
		{
			// The Del* helpers use DestroyImmediate, so the component is gone at once, in edit
			// mode as well.
			var obj = CachedObj.GetComponent<GridLayoutGroup>();
			if (obj != null)
			{
				DestroyImmediate(obj);
			}
		}
		public GridLayoutGroup AddGridLayoutGroup()
		{
			// The Add* helpers return an existing component of that type instead of adding a
			// second one.
			var obj = CachedObj.GetComponent<GridLayoutGroup>();
			if (obj == null)
			{
				obj = CachedObj.AddComponent<GridLayoutGroup>();
			}
			return obj;
		}
		//-----
		public void DelHorizontalLayoutGroup()
		{
			var obj = CachedObj.GetComponent<HorizontalLayoutGroup>();
			if (obj != null)
			{
				DestroyImmediate(obj);
			}
		}
		public HorizontalLayoutGroup AddHorizontalLayoutGroup()
		{
			var obj = CachedObj.GetComponent<HorizontalLayoutGroup>();
			if (obj == null)
			{
				obj = CachedObj.AddComponent<HorizontalLayoutGroup>();
			}
			return obj;
		}
		//--
		public void DelVerticalLayoutGroup()
		{
			var obj = CachedObj.GetComponent<VerticalLayoutGroup>();
			if (obj != null)
			{
				DestroyImmediate(obj);
			}
		}
		public VerticalLayoutGroup AddVerticalLayoutGroup()
		{
			var obj = CachedObj.GetComponent<VerticalLayoutGroup>();
			if (obj == null)
			{
				obj = CachedObj.AddComponent<VerticalLayoutGroup>();
			}
			return obj;
		}
		//-----
		public void DelHorizontalOrVerticalLayoutGroup()
		{
			// GetComponent on the abstract base type finds either a horizontal or a vertical
			// group.
			var obj = CachedObj.GetComponent<HorizontalOrVerticalLayoutGroup>();
			if (obj != null)
			{
				DestroyImmediate(obj);
			}
		}
		public HorizontalOrVerticalLayoutGroup AddHorizontalOrVerticalLayoutGroup()
		{
			// An existing vertical group is returned as is.
			var obj = CachedObj.GetComponent<HorizontalOrVerticalLayoutGroup>();
			if (obj == null)
			{
				// The group type is abstract, so a horizontal one is added in its place.
				obj = CachedObj.AddComponent<HorizontalLayoutGroup>();
			}
			return obj;
		}
		//-----
		public void DelLayoutElement()
		{
			var obj = CachedObj.GetComponent<LayoutElement>();
			if (obj != null)
			{
				DestroyImmediate(obj);
			}
		}
		public LayoutElement AddLayoutElement()
		{
			var obj = CachedObj.GetComponent<LayoutElement>();
			if (obj == null)
			{
				obj = CachedObj.AddComponent<LayoutElement>();
			}
			return obj;
		}
		public ContentSizeFitter AddContentSizeFitter()
		{
			var obj = CachedObj.GetComponent<ContentSizeFitter>();
			if (obj == null)
			{
				obj = CachedObj.AddComponent<ContentSizeFitter>();
			}
			return obj;
		}
		public void DelContentSizeFitter()
		{
			var obj = CachedObj.GetComponent<ContentSizeFitter>();
			if (obj != null)
			{
				DestroyImmediate(obj);
			}
		}

		//-----
		public CanvasGroup AddCanvasGroup()
		{
			var obj = CachedObj.GetComponent<CanvasGroup>();
			if (obj == null)
			{
				obj = CachedObj.AddComponent<CanvasGroup>();
			}
			return obj;
		}
		public void DelCanvasGroup()
		{
			var obj = CachedObj.GetComponent<CanvasGroup>();
			if (obj != null)
			{
				DestroyImmediate(obj);
			}
		}

		//----
		public void Tweener(string tweenerName, Action finishCall)
		{
			// Looks up a named tween and starts it on this transform; finishCall runs once it completes.
			var jd = DorsaVelManager.GetTweener(tweenerName);
			TweenerOperator.Start(CachedTran, jd, finishCall);
		}

		/// <summary>
		/// The DO* wrappers start DOTween shortcuts on CachedTran, so the target-based controls
		/// below (DOKill, DOPause and the rest) act on these tweens.
		/// </summary>
		public DG.Tweening.Tweener DOLocalRotate(Vector3 endValue, float duration, DG.Tweening.RotateMode mode = DG.Tweening.RotateMode.Fast)
		{
			return CachedTran.DOLocalRotate(endValue, duration, mode);
		}

		public DG.Tweening.Tweener DOLocalRotateQuaternion(Quaternion endValue, float duration)
		{
			return CachedTran.DOLocalRotateQuaternion(endValue, duration);
		}

		public DG.Tweening.Tweener DOScale(Vector3 endValue, float duration)
		{
			return CachedTran.DOScale(endValue, duration);
		}

		public DG.Tweening.Tweener DOScale(float endValue, float duration)
		{
			return CachedTran.DOScale(endValue, duration);
		}

		public DG.Tweening.Tweener DOScaleX(float endValue, float duration)
		{
			return CachedTran.DOScaleX(endValue, duration);
		}

		public DG.Tweening.Tweener DOScaleY(float endValue, float duration)
		{
			return CachedTran.DOScaleY(endValue, duration);
		}

		public DG.Tweening.Tweener DOScaleZ(float endValue, float duration)
		{
			return CachedTran.DOScaleZ(endValue, duration);
		}

		//----

		public DG.Tweening.Tweener DOAnchorMax(Vector2 endValue, float duration, bool snapping = false)
		{
			return CachedTran.DOAnchorMax(endValue, duration, snapping);
		}

		public DG.Tweening.Tweener DOAnchorMin(Vector2 endValue, float duration, bool snapping = false)
		{
			return CachedTran.DOAnchorMin(endValue, duration, snapping);
		}

		public DG.Tweening.Tweener DOAnchorPos(Vector2 endValue, float duration, bool snapping = false)
		{
			return CachedTran.DOAnchorPos(endValue, duration, snapping);
		}

		public DG.Tweening.Tweener DOAnchorPos3D(Vector3 endValue, float duration, bool snapping = false)
		{
			return CachedTran.DOAnchorPos3D(endValue, duration, snapping);
		}

		public DG.Tweening.Tweener DOAnchorPosX(float endValue, float duration, bool snapping = false)
		{
			return CachedTran.DOAnchorPosX(endValue, duration, snapping);
		}

		public DG.Tweening.Tweener DOAnchorPosY(float endValue, float duration, bool snapping = false)
		{
			return CachedTran.DOAnchorPosY(endValue, duration, snapping);
		}

		/// <summary>
		/// Returns a Sequence rather than a Tweener, since the jump is built from several tweens.
		/// </summary>
		public DG.Tweening.Sequence DOJumpAnchorPos(Vector2 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
		{
			return CachedTran.DOJumpAnchorPos(endValue, jumpPower, numJumps, duration, snapping);
		}

		public DG.Tweening.Tweener DOPivot(Vector2 endValue, float duration)
		{
			return CachedTran.DOPivot(endValue, duration);
		}

		public DG.Tweening.Tweener DOPivotX(float endValue, float duration)
		{
			return CachedTran.DOPivotX(endValue, duration);
		}

		public DG.Tweening.Tweener DOPivotY(float endValue, float duration)
		{
			return CachedTran.DOPivotY(endValue, duration);
		}

		public DG.Tweening.Tweener DOPunchAnchorPos(Vector2 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
		{
			return CachedTran.DOPunchAnchorPos(punch, duration, vibrato, elasticity, snapping);
		}

		public DG.Tweening.Tweener DOShakeAnchorPos(float duration, float strength = 100, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return CachedTran.DOShakeAnchorPos(duration, strength, vibrato, randomness, snapping, fadeOut);
		}

		public DG.Tweening.Tweener DOShakeAnchorPos(float duration, Vector2 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
		{
			return CachedTran.DOShakeAnchorPos(duration, strength, vibrato, randomness, snapping, fadeOut);
		}

		public DG.Tweening.Tweener DOSizeDelta(Vector2 endValue, float duration, bool snapping = false)
		{
			return CachedTran.DOSizeDelta(endValue, duration, snapping);
		}

		public int DOKill()
		{
			// false kills tweens without completing them; the return value is the number of tweens
			// killed.
			return DOTween.Kill(CachedTran, false);
		}

		public int DOFlip()
		{
			return DOTween.Flip(CachedTran);
		}

		public int DOGoto(float to, bool andPlay = false)
		{
			// to is a time position in seconds within each tween; andPlay decides whether they
			// play from there.
			return DOTween.Goto(CachedTran, to, andPlay);
		}

		public int DOPause()
		{
			return DOTween.Pause(CachedTran);
		}

		public int DOPlay()
		{
			return DOTween.Play(CachedTran);
		}

		public int DOPlayBackwards()
		{
			return DOTween.PlayBackwards(CachedTran);
		}

		public int DOPlayForward()
		{
			return DOTween.PlayForward(CachedTran);
		}

		public int DORestart()
		{
			// true includes each tween's start delay when restarting.
			return DOTween.Restart(CachedTran, true);
		}

		public int DORewind()
		{
			// true rewinds to before the start delay as well.
			return DOTween.Rewind(CachedTran, true);
		}

		public int DOTogglePause()
		{
			return DOTween.TogglePause(CachedTran);
		}
	}
}
