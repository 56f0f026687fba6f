// Stand-in for XNA's Microsoft.Xna.Framework.GamerServices.Guide and MessageBoxIcon: the Xbox
// Guide overlay (sign-in, message boxes, on-screen keyboard, storage device picker, Marketplace,
// game invites). There is no overlay here: every Begin* call completes at once, before it returns,
// and nothing is ever shown on screen, so IsVisible is always false.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Storage;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>
    /// Icon of a Guide message box. Only Alert is used by the game.
    /// </summary>
    public enum MessageBoxIcon
    {
        None,
        Error,
        Warning,
        Alert
    }

    public static class Guide
    {
        /// <summary>
        /// True: the game has not been bought, and nothing here can buy it (ShowMarketplace buys
        /// nothing). Only code can change it, for example a test that checks the full game.
        /// </summary>
        public static bool IsTrialMode { get; set; } = true;

        /// <summary>
        /// Text that BeginShowKeyboardInput answers with. Null means "keep the default text". Only
        /// code sets it, for example a test that types a name.
        /// </summary>
        public static string KeyboardInputAnswer { get; set; }

        /// <summary>
        /// The Guide is visible only while one of its calls is pending. Every call here completes
        /// at once, so it never is.
        /// </summary>
        public static bool IsVisible
        {
            get { return false; }
        }

        /// <summary>
        /// Signs one more local profile in, on the lowest PlayerIndex that has none, as a second
        /// player at the console would, and raises SignedInGamer.SignedIn for it. Does nothing
        /// when all four PlayerIndex values are taken.
        /// </summary>
        public static void ShowSignIn(int a_iPaneCount, bool a_bOnlineOnly)
        {
            SignedInGamer newGamer = Gamer.SignedInGamers.SignInNextFreeIndex();
            if (newGamer != null)
            {
                newGamer.Announce();
            }
        }

        /// <summary>
        /// There is no Marketplace: nothing is bought and IsTrialMode stays as it is.
        /// </summary>
        public static void ShowMarketplace(PlayerIndex a_ePlayer)
        {
        }

        /// <summary>
        /// There is no one to invite: nothing is opened.
        /// </summary>
        public static void ShowGameInvite(PlayerIndex a_ePlayer, IEnumerable<Gamer> a_Recipients)
        {
        }

        /// <summary>
        /// Writes the title and the text to the console, then completes at once with the first
        /// button (or with no button when none is given). The callback, when not null, runs
        /// before this returns.
        /// </summary>
        public static IAsyncResult BeginShowMessageBox(string a_strTitle, string a_strText, IEnumerable<string> a_Buttons, int a_iFocusButton, MessageBoxIcon a_eIcon, AsyncCallback a_Callback, object a_State)
        {
            Console.WriteLine("[" + a_eIcon + "] " + a_strTitle + ": " + a_strText);

            int? iButton = null;
            if (a_Buttons != null)
            {
                foreach (string strButton in a_Buttons)
                {
                    iButton = 0;
                    break;
                }
            }

            return GuideAsyncResult.Complete(GuideAsyncResult.EKind.MessageBox, iButton, a_Callback, a_State);
        }

        /// <summary>
        /// Index of the button chosen in the message box: 0 (the first one), or null without
        /// buttons.
        /// </summary>
        public static int? EndShowMessageBox(IAsyncResult a_Result)
        {
            return (int?)GuideAsyncResult.End(a_Result, GuideAsyncResult.EKind.MessageBox);
        }

        /// <summary>
        /// Completes at once with KeyboardInputAnswer, or with the default text when that is null.
        /// The callback, when not null, runs before this returns.
        /// </summary>
        public static IAsyncResult BeginShowKeyboardInput(PlayerIndex a_ePlayer, string a_strTitle, string a_strDescription, string a_strDefaultText, AsyncCallback a_Callback, object a_State)
        {
            string strText = KeyboardInputAnswer != null ? KeyboardInputAnswer : a_strDefaultText;

            return GuideAsyncResult.Complete(GuideAsyncResult.EKind.KeyboardInput, strText, a_Callback, a_State);
        }

        public static string EndShowKeyboardInput(IAsyncResult a_Result)
        {
            return (string)GuideAsyncResult.End(a_Result, GuideAsyncResult.EKind.KeyboardInput);
        }

        /// <summary>
        /// Completes at once with the one storage device there is (see StorageDevice). The
        /// callback, when not null, runs before this returns.
        /// </summary>
        public static IAsyncResult BeginShowStorageDeviceSelector(PlayerIndex a_ePlayer, AsyncCallback a_Callback, object a_State)
        {
            return GuideAsyncResult.Complete(GuideAsyncResult.EKind.StorageDeviceSelector, new StorageDevice(), a_Callback, a_State);
        }

        public static StorageDevice EndShowStorageDeviceSelector(IAsyncResult a_Result)
        {
            return (StorageDevice)GuideAsyncResult.End(a_Result, GuideAsyncResult.EKind.StorageDeviceSelector);
        }
    }
}
