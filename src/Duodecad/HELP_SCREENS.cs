/*
 * Names the help screens in declaration order, with HelpIndex as 0 and HelpNewFeatures as 10.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Storage;

namespace Duodecad
{
    //Help screen states
    public enum HELP_SCREENS {
        /// <summary>
        /// Inserting a member here shifts the value of every later one.
        /// </summary>
        HelpIndex,
        HelpControls,
        HelpCredits,
        HelpTutorial,
        HelpQuickStart,
        HelpAdvancedRules,
        HelpCurrency,
        HelpShop,
        HelpGettingCards,
        HelpElements,
        HelpNewFeatures
    };
   
}
