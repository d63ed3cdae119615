// Stand-in for Il2CppInterop, which comes with the game: in this managed-only host there is no IL2CPP object to make.
using System;

namespace Il2CppInterop.Runtime.Injection
{
    public static class ClassInjector
    {
        /// <summary>
        /// Always zero in this stub; Il2CppInterop creates an IL2CPP object and returns its
        /// pointer.
        /// </summary>
        public static IntPtr DerivedConstructorPointer<T>() => IntPtr.Zero;
        public static void DerivedConstructorBody(object obj) { }
    }
}
