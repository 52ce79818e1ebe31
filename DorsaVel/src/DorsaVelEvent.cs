/*
 * Defines the slot numbers, the input payloads and the handler kinds of a widget's events. Set
 * stores a handler's callback, widget, argument and param and enables it. Whoever dispatches then
 * calls the virtual OnPress, OnClick, OnDrag or Update, and each subclass overrides only the ones
 * it answers, so the rest do nothing. Input handlers pass their payload to the callback, and timed
 * ones pass null.
 */
using System;
using UnityEngine;

namespace DorsaVel
{
    /// <summary>
    /// Slots of DorsaVelRect's event array.
    /// </summary>
    public static class DorsaVelEventType
    {
        public const int OnPress = 0;
        public const int OnClick = 1;
        public const int OnButton = 2;
        public const int OnDrag = 3;
        public const int OnUpdate = 4;
        public const int OnTime = 5;
        public const int Max = 6;
    }

    public class DorsaVelEventData
    {
    }

    public class DorsaVelPressData : DorsaVelEventData
    {
        public Vector2 Position { get; private set; }
        public bool IsPress { get; private set; }

        public DorsaVelPressData(Vector2 position, bool isPress)
        {
            Position = position;
            IsPress = isPress;
        }
    }

    public class DorsaVelDragData : DorsaVelEventData
    {
        public Vector2 Position { get; private set; }
        public Vector2 Delta { get; private set; }

        public DorsaVelDragData(Vector2 position, Vector2 delta)
        {
            Position = position;
            Delta = delta;
        }
    }

    /// <summary>
    /// One handler of a widget: each kind answers its own input by calling call(widget, arg, data).
    /// </summary>
    public class DorsaVelEvent
    {
        protected Action<DorsaVelRect, object, DorsaVelEventData> m_Call;
        protected DorsaVelRect m_Widget;
        protected object m_Arg;
        /// <summary>
        /// Its meaning depends on the kind: it is the scale factor of DorsaVelOnButton and the
        /// seconds of DorsaVelOnUpdate and DorsaVelOnTime, and the other kinds ignore it.
        /// </summary>
        protected float m_Param;

        /// <summary>
        /// Set turns this on and only DorsaVelOnTime turns it off; no handler here checks it, so
        /// skipping disabled handlers is up to the caller.
        /// </summary>
        public bool Enabled { get; set; }

        public virtual void Set(Action<DorsaVelRect, object, DorsaVelEventData> call, DorsaVelRect widget, object arg, float param)
        {
            m_Call = call;
            m_Widget = widget;
            m_Arg = arg;
            m_Param = param;
            Enabled = true;
        }

        protected void Call(DorsaVelEventData data)
        {
            if (m_Call != null)
                m_Call(m_Widget, m_Arg, data);
        }

        public virtual void OnPress(DorsaVelPressData data) { }
        public virtual void OnClick(DorsaVelPressData data) { }
        public virtual void OnDrag(DorsaVelDragData data) { }
        public virtual void Update() { }
    }

    public class DorsaVelOnPress : DorsaVelEvent
    {
        public override void OnPress(DorsaVelPressData data) { Call(data); }
    }

    public class DorsaVelOnClick : DorsaVelEvent
    {
        public override void OnClick(DorsaVelPressData data) { Call(data); }
    }

    /// <summary>
    /// Scales the widget by param while pressed and calls on the click.
    /// </summary>
    public class DorsaVelOnButton : DorsaVelEvent
    {
        private Vector3 m_Scale;
        private bool m_IsPressed = false;

        public override void OnPress(DorsaVelPressData data)
        {
            // The m_IsPressed guard keeps a repeated press from saving the already shrunk scale
            // and shrinking again (with param 0.9, 1 would become 0.81), and it ignores a release
            // with no press before it.
            if (data.IsPress && !m_IsPressed)
            {
                m_IsPressed = true;
                m_Scale = m_Widget.LocalScale;
                m_Widget.LocalScale = m_Scale * m_Param;
            }
            else if (!data.IsPress && m_IsPressed)
            {
                m_IsPressed = false;
                m_Widget.LocalScale = m_Scale;
            }
        }

        public override void OnClick(DorsaVelPressData data) { Call(data); }
    }

    public class DorsaVelOnDrag : DorsaVelEvent
    {
        public override void OnDrag(DorsaVelDragData data) { Call(data); }
    }

    /// <summary>
    /// Calls every param seconds.
    /// </summary>
    public class DorsaVelOnUpdate : DorsaVelEvent
    {
        protected float m_NextTime;

        public override void Set(Action<DorsaVelRect, object, DorsaVelEventData> call, DorsaVelRect widget, object arg, float param)
        {
            base.Set(call, widget, arg, param);
            // The first call comes param seconds after Set, not at once.
            m_NextTime = Time.time + param;
        }

        public override void Update()
        {
            if (Time.time >= m_NextTime)
            {
                // Adding to the scheduled time instead of Time.time keeps calls from drifting.
                // With param 0.5 set at time 10, a frame at 11.2 calls and schedules 11.0, so the
                // next frame calls again. A param of zero or less calls on every Update.
                m_NextTime += m_Param;
                Call(null);
            }
        }
    }

    /// <summary>
    /// Calls once, param seconds after it was set, then disables itself.
    /// </summary>
    public class DorsaVelOnTime : DorsaVelOnUpdate
    {
        public override void Update()
        {
            if (Time.time >= m_NextTime)
            {
                // m_NextTime is not moved, so this would call again on every Update if the caller
                // did not skip disabled handlers; clearing Enabled before Call lets the callback
                // Set it again.
                Enabled = false;
                Call(null);
            }
        }
    }
}
