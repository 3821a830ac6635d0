using System;

namespace VideoEditor.Bll.Common
{
    /// <summary>
    /// Gives one shared T per process. Instance builds it on first use, once even when several
    /// threads ask at the same time, and a private constructor of T is used too.
    /// </summary>
    public abstract class SingletonBase<T> where T : class
    {
        private static readonly Lazy<T> _instance = new Lazy<T>(() => (T)Activator.CreateInstance(typeof(T), true));

        public static T Instance
        {
            get { return _instance.Value; }
        }
    }
}
