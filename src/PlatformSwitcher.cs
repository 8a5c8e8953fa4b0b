/*
 * Picks a value by runtime platform through a fluent chain, for example On("iOS",
 * 20).On("Android", 10).WithDefault(0).
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BririTro
{
    public static class PlatformSwitcher
    {
        public static PlatformResolver<TResult> On<TResult>(string platform, TResult value)
        {
            return new PlatformResolver<TResult>(platform, value);
        }

        public class PlatformResolver<TResult>
        {
            public TResult Value { get; private set; }

            internal PlatformResolver(string platform, TResult value)
            {
                On(platform, value);
            }

            public PlatformResolver<TResult> On(string platform, TResult value)
            {
                // A later matching On overwrites an earlier one; calls for other platforms leave
                // Value alone.
                if (platform == Device.RuntimePlatform)
                {
                    Value = value;
                }
                return this;
            }

            public PlatformResolver<TResult> WithDefault(TResult defaultValue)
            {
                // Any value equal to the type's default counts as unset. On("iOS",
                // 0).WithDefault(5) therefore gives 5 on iOS as well.
                if (EqualityComparer<TResult>.Default.Equals(Value, default(TResult)))
                {
                    Value = defaultValue;
                }
                return this;
            }
        }
    }
}
