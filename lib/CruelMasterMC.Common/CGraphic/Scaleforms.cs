/*
 * Wraps the game's scaleform natives for the other graphics and minigame classes: loading a movie,
 * calling its methods with arguments pushed by their runtime type, reading an int return value and
 * drawing it. A method call is always BEGIN, then its parameters, then END, so the pushes must sit
 * between the two. Handles are plain ints held by the callers, who release them here and zero
 * their own copies. Drawing lasts one frame, so callers draw inside a loop that yields with
 * Script.Wait(0).
 */
using System;
using GTA;
using GTA.Math;
using GTA.Native;

namespace CruelMasterMC.Common.CGraphic
{
    /// <summary>Scaleform movie helpers: loading, method calls with typed parameters, return values and drawing.</summary>
    public static class Scaleforms
    {
        /// <summary>Requests a movie and waits until it has loaded; returns its handle.</summary>
        internal static int RequestScaleformMovie(string name)
        {
            int handle = Function.Call<int>(Hash.REQUEST_SCALEFORM_MOVIE, name);
            // Polls once per frame, so the calling script blocks until the movie has loaded.
            while (!HasScaleformMovieLoaded(handle))
            {
                Script.Wait(0);
            }
            return handle;
        }

        /// <summary>Marks a movie as no longer needed.</summary>
        internal static unsafe void SetScaleformMovieAsNoLongerNeeded(int handle)
        {
            int local = handle;
            // The native takes a pointer, so the handle is copied to a local whose address can be
            // taken; the caller's variable is not changed.
            Function.Call(Hash.SET_SCALEFORM_MOVIE_AS_NO_LONGER_NEEDED, &local);
        }

        public static bool HasScaleformMovieLoaded(int handle)
            => Function.Call<bool>(Hash.HAS_SCALEFORM_MOVIE_LOADED, handle);

        /// <summary>Calls a movie method; each argument is pushed by its type (a string[] pushes every element).</summary>
        public static void CallFunction(int handle, string method, params object[] args)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, handle, method);
            PushArgs(args);
            Function.Call(Hash.END_SCALEFORM_MOVIE_METHOD);
        }

        /// <summary>Calls a movie method and waits for its int return value.</summary>
        public static int CallFunctionInt(int handle, string method)
        {
            Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, handle, method);
            // No arguments are pushed; ending with a return value gives a separate return handle,
            // polled once per frame until it is ready.
            int ret = EndScaleformMovieMethodReturnValue();
            while (!IsScaleformMovieMethodReturnValueReady(ret))
            {
                Script.Wait(0);
            }
            return GetScaleformMovieMethodReturnValueInt(ret);
        }

        public static void BeginScaleformMovieMethod(int handle, string method)
            => Function.Call(Hash.BEGIN_SCALEFORM_MOVIE_METHOD, handle, method);

        public static int EndScaleformMovieMethodReturnValue()
            => Function.Call<int>(Hash.END_SCALEFORM_MOVIE_METHOD_RETURN_VALUE);

        public static bool IsScaleformMovieMethodReturnValueReady(int returnHandle)
            => Function.Call<bool>(Hash.IS_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_READY, returnHandle);

        public static int GetScaleformMovieMethodReturnValueInt(int returnHandle)
            => Function.Call<int>(Hash.GET_SCALEFORM_MOVIE_METHOD_RETURN_VALUE_INT, returnHandle);

        /// <summary>Draws a movie at a screen position (centre) with a size, tinted.</summary>
        public static void DrawScaleformMove(int handle, Vector2 pos, Vector2 size, int r, int g, int b, int a, int unk = 0)
            => Function.Call(Hash.DRAW_SCALEFORM_MOVIE, handle, pos.X, pos.Y, size.X, size.Y, r, g, b, a, unk);

        /// <summary>
        /// The trailing 0 is the native's last argument, always passed as zero here.
        /// </summary>
        public static void DrawScaleformMovieFullscreen(int handle, int r, int g, int b, int a)
            => Function.Call(Hash.DRAW_SCALEFORM_MOVIE_FULLSCREEN, handle, r, g, b, a, 0);

        private static void PushArgs(object[] args)
        {
            // A null args array pushes nothing, so the method is called with no parameters.
            if (args == null)
            {
                return;
            }
            foreach (object arg in args)
            {
                switch (arg)
                {
                    // A null argument is skipped entirely, so every later argument moves up one
                    // position.
                    case null:
                        break;
                    case string s:
                        PushString(s);
                        break;
                    // Each element is pushed as its own parameter; a null element is still pushed,
                    // through PushString, so positions stay.
                    case string[] list:
                        foreach (string s in list)
                        {
                            PushString(s);
                        }
                        break;
                    // Matched before the default case, so true goes out as a bool, not as the int
                    // 1.
                    case bool b:
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_BOOL, b);
                        break;
                    case float f:
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_FLOAT, f);
                        break;
                    case double d:
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_FLOAT, (float)d);
                        break;
                    case uint u:
                        // Reinterpreted bit for bit: 4294967295 is pushed as -1.
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, unchecked((int)u));
                        break;
                    default:
                        // Covers int and enums; a value outside the int range, such as the long
                        // 3000000000, throws OverflowException.
                        Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_INT, Convert.ToInt32(arg));
                        break;
                }
            }
        }

        private static void PushString(string s)
        {
            Function.Call(Hash.PUSH_SCALEFORM_MOVIE_FUNCTION_PARAMETER_STRING, s ?? "");
        }
    }
}
