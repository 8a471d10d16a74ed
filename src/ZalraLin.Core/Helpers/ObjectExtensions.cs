/*
 * Let passes any value, including null, straight to the action.
 */
using System;

namespace ZalraLin.Core.Helpers
{
    public static class ObjectExtensions
    {
        public static void Let<T>(this T value, Action<T> action) => action(value);
    }
}
