// Stand-in for the Java runtime types of Xamarin.Android (Java.Lang, Java.Util, Java.IO, Java.Security).
// Plain .NET classes: Java.Lang.Object is the common base; it can carry a boxed .NET value (a view Tag),
// Java.IO.File wraps a path on disk, Java.Util.Date/Locale wrap DateTime/CultureInfo.
using System;
using System.Globalization;
using Android.Runtime;

namespace Java.Lang
{
    public interface ICharSequence
    {
        int Length();
        string ToString();
    }

    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public interface IIterable : IJavaObject { }

    public class Object : IJavaObject, IDisposable
    {
        private readonly object value;

        public Object() { }

        /// <summary>
        /// The handle and ownership arguments are ignored in this stub, whereas Xamarin.Android
        /// wraps and takes over the JNI reference it is given.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer) { }

        private Object(object value) { this.value = value; }

        /// <summary>
        /// Always zero in this stub, unlike Xamarin.Android, where it is the object's JNI
        /// reference.
        /// </summary>
        public IntPtr Handle => IntPtr.Zero;

        /// <summary>The object's class, over its .NET type.</summary>
        public Class Class => new Class(GetType());

        public object Value => value;

        public static Object From(object value) => value == null ? null : value as Object ?? new Object(value);

        /// <summary>
        /// These conversions wrap the number or bool in a plain Object, where Xamarin.Android
        /// creates a Java.Lang.Integer, Long, Boolean, Double or Float.
        /// </summary>
        public static implicit operator Object(int value) => new Object(value);
        public static implicit operator Object(long value) => new Object(value);
        public static implicit operator Object(bool value) => new Object(value);
        public static implicit operator Object(double value) => new Object(value);
        public static implicit operator Object(float value) => new Object(value);
        public static implicit operator Object(string value) => value == null ? null : new String(value);

        public static explicit operator int(Object value) => Convert.ToInt32(value?.value);
        public static explicit operator long(Object value) => Convert.ToInt64(value?.value);
        public static explicit operator bool(Object value) => Convert.ToBoolean(value?.value);
        public static explicit operator double(Object value) => Convert.ToDouble(value?.value);
        public static explicit operator string(Object value) => value?.ToString();

        public override string ToString() => value != null ? Convert.ToString(value, CultureInfo.CurrentCulture) : base.ToString();

        public override bool Equals(object obj) =>
            value != null && obj is Object other ? Equals(value, other.value) : base.Equals(obj);

        public override int GetHashCode() => value?.GetHashCode() ?? base.GetHashCode();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Does nothing in this stub, whereas in Xamarin.Android disposing releases the JNI
        /// reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }
    }

    public class String : Object, ICharSequence
    {
        private readonly string text;

        public String(string text) : base() { this.text = text ?? string.Empty; }

        public int Length() => text.Length;

        public override string ToString() => text;

        public override bool Equals(object obj) => obj is String other && other.text == text;

        public override int GetHashCode() => text.GetHashCode();
    }

    public sealed class Class : Object
    {
        internal Class(Type type) { Type = type; }

        internal Type Type { get; }

        /// <summary>
        /// Gives the .NET full type name here, not a Java class name such as java.lang.String.
        /// </summary>
        public string Name => Type.FullName;

        /// <summary>The field of that name declared by the class (of any visibility).</summary>
        public Java.Lang.Reflect.Field GetDeclaredField(string name)
        {
            var field = Type.GetField(name ?? string.Empty,
                System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static
                | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.DeclaredOnly);
            if (field == null) throw new NoSuchFieldException(name);
            return new Java.Lang.Reflect.Field(field);
        }
    }

    public class NoSuchFieldException : Exception
    {
        public NoSuchFieldException(string message) : base(message) { }
    }

    public class Throwable : System.Exception
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, System.Exception inner) : base(message, inner) { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action action;

        public Runnable(Action action) { this.action = action; }

        public void Run() => action?.Invoke();
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Field : Java.Lang.Object
    {
        private readonly System.Reflection.FieldInfo field;

        internal Field(System.Reflection.FieldInfo field) { this.field = field; }

        /// <summary>
        /// Stored but never read in this stub: SetBoolean writes private fields either way, while
        /// Java refuses to set an inaccessible field until access is granted.
        /// </summary>
        public bool Accessible { get; set; }

        public void SetBoolean(Java.Lang.Object obj, bool z) => field.SetValue(field.IsStatic ? null : obj, z);
    }
}

namespace Java.Util
{
    public class Date : Java.Lang.Object
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public Date() : this((long)(DateTime.UtcNow - Epoch).TotalMilliseconds) { }

        public Date(long milliseconds) { Time = milliseconds; }

        /// <summary>Milliseconds since 1970-01-01 UTC.</summary>
        public long Time { get; set; }
    }

    public class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, string.Empty) { }

        public Locale(string language, string country)
        {
            Language = language ?? string.Empty;
            Country = country ?? string.Empty;
        }

        public string Language { get; }

        public string Country { get; }

        public static Locale Default
        {
            get
            {
                var culture = CultureInfo.CurrentCulture;
                var parts = culture.Name.Split('-');
                return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : string.Empty);
            }
        }

        public static Locale ForLanguageTag(string languageTag)
        {
            var parts = (languageTag ?? string.Empty).Split('-');
            return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : string.Empty);
        }

        public string ToLanguageTag() => string.IsNullOrEmpty(Country) ? Language : Language + "-" + Country;

        public override string ToString() => string.IsNullOrEmpty(Country) ? Language : Language + "_" + Country;
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path ?? string.Empty; }

        public File(string parent, string child) { Path = System.IO.Path.Combine(parent ?? string.Empty, child ?? string.Empty); }

        public File(File parent, string child) : this(parent?.Path, child) { }

        public string Path { get; }

        public string AbsolutePath => System.IO.Path.GetFullPath(Path);

        public string Name => System.IO.Path.GetFileName(Path);

        public bool Exists() => System.IO.File.Exists(Path) || System.IO.Directory.Exists(Path);

        public bool Mkdirs()
        {
            // Java's mkdirs returns false when it cannot create the directory, but here a failing
            // CreateDirectory throws instead.
            if (System.IO.Directory.Exists(Path)) return false;
            System.IO.Directory.CreateDirectory(Path);
            return true;
        }

        public bool CreateNewFile()
        {
            if (Exists()) return false;
            System.IO.File.Create(Path).Dispose();
            return true;
        }

        public bool Delete()
        {
            if (System.IO.File.Exists(Path)) { System.IO.File.Delete(Path); return true; }
            // A directory that is not empty makes this throw, where Java's delete returns false.
            if (System.IO.Directory.Exists(Path)) { System.IO.Directory.Delete(Path); return true; }
            return false;
        }

        public override string ToString() => Path;
    }
}

namespace Java.Security
{
    internal static class Placeholder { }
}

namespace Java.IO
{
    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException() { }
        public FileNotFoundException(string message) : base(message) { }
    }

    public class FileOutputStream : Java.Lang.Object
    {
        private readonly System.IO.FileStream stream;

        public FileOutputStream(File file) { stream = System.IO.File.Create(file.Path); }

        public void Write(byte[] buffer) => stream.Write(buffer, 0, buffer.Length);

        public void Flush() => stream.Flush();

        public void Close() => stream.Dispose();
    }
}
