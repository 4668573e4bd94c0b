/*
 * Helpers for listener fields passed by reference: Create builds one only when the field is null,
 * so repeat calls keep the existing instance, and Dispose disposes it and resets the field to
 * default.
 */
using System;

namespace _Project._Scripts.GalaxyManager
{
    public static class Listener
    {
        public static void Create<T>(ref T listener) where T : new()
        {
            if (listener is null)
            {
                listener = new();
            }
        }
        
        public static void Dispose<T>(ref T listener) where T : IDisposable
        {
            listener?.Dispose();
            listener = default;
        }
    }
}
