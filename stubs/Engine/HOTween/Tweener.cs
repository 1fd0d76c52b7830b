// Stand-in for HOTween's Tweener: moves named fields or properties of one target, found by reflection, from their values at start to the end values.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        class Channel
        {
            internal PropertyInfo property;
            internal FieldInfo field;
            internal object from, to;
            internal PlugVector3Path path;

            internal Type Type { get { return property != null ? property.PropertyType : field.FieldType; } }
            internal object Get(object o) { return property != null ? property.GetValue(o, null) : field.GetValue(o); }
            internal void Set(object o, object v)
            {
                if (property != null) property.SetValue(o, v, null);
                else field.SetValue(o, v);
            }
        }

        internal readonly object target;
        readonly EaseType easeType;
        readonly List<PropData> props;
        readonly List<Channel> channels = new List<Channel>();

        internal Tweener(object p_target, float p_duration, TweenParms p_parms)
        {
            target = p_target;
            duration = p_duration;
            easeType = p_parms.easeType;
            props = new List<PropData>(p_parms.props);
            delay = p_parms.delay;
            loops = p_parms.loops;
            loopType = p_parms.loopType;
            updateType = p_parms.updateType;
            onUpdate = p_parms.onUpdate;
            onStepComplete = p_parms.onStepComplete;
            onComplete = p_parms.onComplete;
        }

        internal override bool HasGoneTarget() { return IsGone(target); }

        protected override void Startup()
        {
            if (IsGone(target)) return;
            foreach (PropData p in props)
            {
                Channel c = FindMember(target.GetType(), p.name);
                if (c == null)
                {
                    Debug.LogWarning("HOTween: " + target.GetType().Name + " has no field or property \"" + p.name + "\"");
                    continue;
                }
                c.from = c.Get(target);
                c.path = p.endValue as PlugVector3Path;
                if (c.path != null) c.path.Startup((Vector3)c.from);
                else
                {
                    c.to = ConvertTo(p.endValue, c.Type);
                    if (p.isRelative) c.to = Add(c.from, c.to);
                }
                channels.Add(c);
            }
        }

        protected override void Render(float p_loopTime, bool p_backwards)
        {
            if (IsGone(target)) return;
            float t = duration > 0f ? p_loopTime / duration : 1f;
            foreach (Channel c in channels)
            {
                float p = EaseCurve.Evaluate(c.path != null ? c.path.easeType : easeType, t);
                if (p_backwards) p = 1f - p;
                c.Set(target, c.path != null ? (object)c.path.Evaluate(p) : Lerp(c.from, c.to, p));
            }
        }

        static Channel FindMember(Type p_type, string p_name)
        {
            const BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;
            for (Type t = p_type; t != null; t = t.BaseType)
            {
                PropertyInfo pi = t.GetProperty(p_name, flags);
                if (pi != null && pi.CanRead && pi.CanWrite && pi.GetIndexParameters().Length == 0) return new Channel { property = pi };
                FieldInfo fi = t.GetField(p_name, flags);
                if (fi != null) return new Channel { field = fi };
            }
            return null;
        }

        static object ConvertTo(object p_value, Type p_type)
        {
            if (p_value == null || p_value.GetType() == p_type) return p_value;
            if (p_type == typeof(Vector2) && p_value is Vector3) return (Vector2)(Vector3)p_value;
            if (p_type == typeof(Vector3) && p_value is Vector2) return (Vector3)(Vector2)p_value;
            if (p_value is IConvertible && p_type.IsPrimitive) return Convert.ChangeType(p_value, p_type);
            return p_value;
        }

        static object Add(object a, object b)
        {
            if (a is float) return (float)a + (float)b;
            if (a is int) return (int)a + (int)b;
            if (a is Vector2) return (Vector2)a + (Vector2)b;
            if (a is Vector3) return (Vector3)a + (Vector3)b;
            return b;
        }

        // Unclamped, so back and bounce eases may overshoot.
        static object Lerp(object a, object b, float p)
        {
            if (a is float) { float x = (float)a; return x + ((float)b - x) * p; }
            if (a is int) { int x = (int)a; return (int)Math.Round(x + ((int)b - x) * (double)p); }
            if (a is Vector2) { Vector2 x = (Vector2)a; return x + ((Vector2)b - x) * p; }
            if (a is Vector3) { Vector3 x = (Vector3)a; return x + ((Vector3)b - x) * p; }
            if (a is Vector4)
            {
                Vector4 x = (Vector4)a, y = (Vector4)b;
                return new Vector4(x.x + (y.x - x.x) * p, x.y + (y.y - x.y) * p, x.z + (y.z - x.z) * p, x.w + (y.w - x.w) * p);
            }
            if (a is Color)
            {
                Color x = (Color)a, y = (Color)b;
                return new Color(x.r + (y.r - x.r) * p, x.g + (y.g - x.g) * p, x.b + (y.b - x.b) * p, x.a + (y.a - x.a) * p);
            }
            if (a is Rect)
            {
                Rect x = (Rect)a, y = (Rect)b;
                return new Rect(x.x + (y.x - x.x) * p, x.y + (y.y - x.y) * p, x.width + (y.width - x.width) * p, x.height + (y.height - x.height) * p);
            }
            if (a is Quaternion) return Slerp((Quaternion)a, (Quaternion)b, p);
            // Any other type, strings included, stays at its start value and jumps to the end
            // value only once p reaches 1, while HOTween animates strings with its string plugin.
            return p < 1f ? a : b;
        }

        static Quaternion Slerp(Quaternion a, Quaternion b, float p)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            // Negating b when the dot is negative makes each rotation take the shorter arc, so an
            // end 270 degrees away about one axis is reached by turning 90 degrees the other way;
            // HOTween's quaternion plugin interpolates Euler angles instead.
            if (dot < 0f)
            {
                dot = -dot;
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            float wa, wb;
            if (dot > 0.9995f)
            {
                wa = 1f - p;
                wb = p;
            }
            else
            {
                double theta = Math.Acos(dot), sin = Math.Sin(theta);
                wa = (float)(Math.Sin((1f - p) * theta) / sin);
                wb = (float)(Math.Sin(p * theta) / sin);
            }
            Quaternion q = new Quaternion(wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
            float len = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return len > 0f ? new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len) : b;
        }
    }
}
