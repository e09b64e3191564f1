// Stand-in for the game's TaleWorlds.Library: only what the add-on calls.
using System;
using System.ComponentModel;

namespace TaleWorlds.Library
{
    public static class BasePath
    {
        /// <summary>The game's install folder, with a trailing '/': here the folder the program runs from.</summary>
        public static string Name => AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + "/";
    }

    public class ViewModel
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void RefreshValues()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DataSourceProperty : Attribute
    {
    }

    public struct Vec2
    {
        public float x, y;

        public Vec2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float RotationInRadians => (float)Math.Atan2(x, y);
    }

    public struct Vec2i
    {
        public int X, Y;

        public Vec2i(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    public struct Vec3
    {
        public float x, y, z;

        public Vec3(float x, float y, float z = 0f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vec2 AsVec2 => new Vec2(x, y);

        public float Length => (float)Math.Sqrt(x * x + y * y + z * z);

        public static Vec3 operator -(Vec3 a, Vec3 b) => new Vec3(a.x - b.x, a.y - b.y, a.z - b.z);

        public static Vec3 operator +(Vec3 a, Vec3 b) => new Vec3(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vec3 operator *(Vec3 a, float f) => new Vec3(a.x * f, a.y * f, a.z * f);

        public Vec3 NormalizedCopy() => Length > 0f ? this * (1f / Length) : this;

        public float Distance(Vec3 other) => (this - other).Length;

        public override string ToString() => $"({x:0.#}, {y:0.#})";
    }

    public struct Mat3
    {
        public Vec3 f;

        /// <summary>
        /// Only the forward vector f is set here, to the y axis; the game's Mat3 also has side and
        /// up vectors, which its Identity fills.
        /// </summary>
        public static Mat3 Identity => new Mat3 { f = new Vec3(0f, 1f) };
    }

    public struct MatrixFrame
    {
        public Mat3 rotation;
        public Vec3 origin;

        public MatrixFrame(Mat3 rotation, Vec3 origin)
        {
            this.rotation = rotation;
            this.origin = origin;
        }
    }

    /// <summary>A message's colour, which the stand-in does not show.</summary>
    public struct Color
    {
        public Color(float red, float green, float blue, float alpha)
        {
        }
    }

    /// <summary>The game's resource folders; nothing here reads them.</summary>
    public class ResourceDepot
    {
        public ResourceDepot(string basePath)
        {
        }
    }

    public class ResourceDepotLocation
    {
        public ResourceDepotLocation(string basePath, string fullPath)
        {
        }
    }
}
