/*
 * Methods the command-line tests analyse: a throw reached through a call, a NullReferenceException
 * only, overloads, a nested class, a constructor, an abstract method and an interface.
 */
using System;

namespace ZalriLio.Samples.CommandLine
{
    public class Orders
    {
        private readonly string name;

        public Orders(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            this.name = name;
        }

        public static void Check(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
        }

        public static void Submit(string name)
        {
            Check(name);
        }

        public static int Length(string text)
        {
            return text.Length;
        }

        public static void Cancel(int id)
        {
            throw new InvalidOperationException();
        }

        public static void Cancel(string reason)
        {
            throw new NotSupportedException(reason);
        }

        public class Line
        {
            public static void Parse()
            {
                throw new FormatException();
            }
        }
    }

    public abstract class Shape
    {
        public abstract double Area();
    }

    public interface IRunner
    {
        void Run();
    }
}
