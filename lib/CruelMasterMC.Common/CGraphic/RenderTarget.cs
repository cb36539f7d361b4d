using GTA;
using GTA.Native;

namespace CruelMasterMC.Common.CGraphic
{
    /// <summary>A named render target (a prop's screen) registered and linked to the prop model;
    /// Handle is its render id for SET_TEXT_RENDER_ID.</summary>
    public class RenderTarget
    {
        public int Handle { get; private set; }

        private readonly string name;
        /// <summary>Whether this wrapper registered the target (a target registered before is left registered).</summary>
        private readonly bool registeredHere;

        /// <param name="rtName">the render target's name in the model (e.g. "m32_crtscreen_01a")</param>
        /// <param name="model">the prop model that has the screen (a name converts to a Model)</param>
        /// <param name="link">whether to link the model to the target (needed for the prop to show it)</param>
        public RenderTarget(string rtName, Model model, bool link)
        {
            name = rtName;
            if (!Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, rtName))
            {
                Function.Call(Hash.REGISTER_NAMED_RENDERTARGET, rtName, false);
                registeredHere = true;
            }
            if (link && !Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_LINKED, model.Hash))
            {
                Function.Call(Hash.LINK_NAMED_RENDERTARGET, model.Hash);
            }
            Handle = Function.Call<int>(Hash.GET_NAMED_RENDERTARGET_RENDER_ID, rtName);
        }

        /// <summary>Points drawing back at the screen and releases the target if this wrapper registered it.</summary>
        public void Dispose()
        {
            Function.Call(Hash.SET_TEXT_RENDER_ID, Function.Call<int>(Hash.GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID));
            if (registeredHere && Handle != 0 && Function.Call<bool>(Hash.IS_NAMED_RENDERTARGET_REGISTERED, name))
            {
                Function.Call(Hash.RELEASE_NAMED_RENDERTARGET, name);
            }
            Handle = 0;
        }
    }
}
