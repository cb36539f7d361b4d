// Stand-in for the game's script-hook API (GTA.Native): Function.Call over the stand-in's native table, and the argument types.
using System;
using System.Collections.Generic;
using GTA.Math;

namespace GTA.Native
{
    public static class Function
    {
        public static void Call(Hash hash, params InputArgument[] arguments) => NativeTable.Invoke(hash, arguments);

        public static T Call<T>(Hash hash, params InputArgument[] arguments) => NativeValue.To<T>(NativeTable.Invoke(hash, arguments));
    }

    public class InputArgument
    {
        internal readonly object Value;

        internal InputArgument(object value) { Value = value; }

        public static implicit operator InputArgument(bool value) => new InputArgument(value);
        public static implicit operator InputArgument(int value) => new InputArgument((long)value);
        public static implicit operator InputArgument(uint value) => new InputArgument((long)value);
        public static implicit operator InputArgument(float value) => new InputArgument(value);
        public static implicit operator InputArgument(string value) => new InputArgument((object)value);
        public static implicit operator InputArgument(Enum value) => new InputArgument(NativeValue.Number(value));
        public static implicit operator InputArgument(PoolObject value) => new InputArgument(value == null ? 0L : (long)value.Handle);
        public static implicit operator InputArgument(Player value) => new InputArgument(value == null ? 0L : (long)value.Handle);
        public static unsafe implicit operator InputArgument(void* value) => new InputArgument(new IntPtr(value));

        public override string ToString() => Value?.ToString() ?? "null";
    }

    public class OutputArgument : InputArgument
    {
        internal object Result;

        /// <summary>
        /// No unmanaged memory is allocated here, unlike ScriptHookVDotNet; a result exists only
        /// once a native writes it through NativeArgs.Out, and before that GetResult converts null,
        /// giving 0, false or null.
        /// </summary>
        public OutputArgument() : base(null) { }

        public T GetResult<T>() => NativeValue.To<T>(Result);
    }

    /// <summary>Conversions between the values natives take/return and the types callers ask for.</summary>
    internal static class NativeValue
    {
        internal static long Number(object v)
        {
            switch (v)
            {
                case null: return 0;
                case int i: return i;
                case uint u: return u;
                case long l: return l;
                case ulong ul: return unchecked((long)ul);
                case bool b: return b ? 1 : 0;
                case float f: return (long)f;
                case double d: return (long)d;
                case IntPtr p: return p.ToInt64();
                case Enum e:
                    Type u2 = Enum.GetUnderlyingType(e.GetType());
                    return u2 == typeof(ulong) ? unchecked((long)Convert.ToUInt64(e)) : Convert.ToInt64(e);
                case OutputArgument o: return Number(o.Result);
                default: return 0;
            }
        }

        internal static float Float(object v)
        {
            switch (v)
            {
                case float f: return f;
                case double d: return (float)d;
                case OutputArgument o: return Float(o.Result);
                default: return Number(v);
            }
        }

        internal static T To<T>(object v) => (T)To(typeof(T), v);

        internal static object To(Type t, object v)
        {
            if (v != null && t.IsInstanceOfType(v)) return v;
            if (t.IsEnum)
            {
                Type u = Enum.GetUnderlyingType(t);
                long n = Number(v);
                // 32-bit values (hashes) are zero-extended into unsigned or 64-bit enums.
                if ((v is int || v is Enum && Type.GetTypeCode(Enum.GetUnderlyingType(v.GetType())) == TypeCode.Int32) && (u == typeof(uint) || u == typeof(ulong) || u == typeof(long)))
                    n = (uint)n;
                return Enum.ToObject(t, n);
            }
            if (t == typeof(int)) return unchecked((int)Number(v));
            if (t == typeof(uint)) return unchecked((uint)Number(v));
            if (t == typeof(float)) return Float(v);
            if (t == typeof(bool)) return Number(v) != 0;
            if (t == typeof(string)) return v?.ToString();
            return t.IsValueType ? Activator.CreateInstance(t) : null;
        }
    }

    /// <summary>The arguments one native call got.</summary>
    internal sealed class NativeArgs
    {
        private readonly List<object> values = new List<object>();

        internal NativeArgs(InputArgument[] arguments)
        {
            if (arguments == null) return;
            foreach (InputArgument a in arguments)
            {
                if (a == null) values.Add(0L);
                else if (a is OutputArgument) values.Add(a);
                else values.Add(a.Value);
            }
        }

        internal int Count => values.Count;
        internal object Raw(int i) => i < values.Count ? values[i] : null;

        internal unsafe int Int(int i)
        {
            object v = Raw(i);
            if (v is IntPtr p) return p == IntPtr.Zero ? 0 : *(int*)p;
            return unchecked((int)NativeValue.Number(v));
        }

        internal uint UInt(int i) => unchecked((uint)Int(i));
        internal float Float(int i) => NativeValue.Float(Raw(i));
        internal bool Bool(int i) => Raw(i) is bool b ? b : Int(i) != 0;
        internal string Str(int i) => Raw(i) as string ?? (Raw(i) is OutputArgument o ? o.Result as string : null);
        internal Vector3 Vec(int i) => new Vector3(Float(i), Float(i + 1), Float(i + 2));

        /// <summary>Writes a native's out-value into the OutputArgument or pointer it was given.</summary>
        internal unsafe void Out(int i, object value)
        {
            object v = Raw(i);
            if (v is OutputArgument o) { o.Result = value; return; }
            if (v is IntPtr p && p != IntPtr.Zero)
            {
                if (value is float f) *(float*)p = f;
                else if (value is Vector3 vec) { float* q = (float*)p; q[0] = vec.X; q[1] = vec.Y; q[2] = vec.Z; }
                else *(int*)p = unchecked((int)NativeValue.Number(value));
            }
        }
    }
}
