/*
 * Credits screen that reuses the shared credits section with the extended template, passing
 * previousSectionId to the base and filling in three entries, each with a texture from the Credits
 * folder.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Quasar.GameUtils.Sections;
using Quasar.GameUtils.Template;
using Quasar.GameUtils.Template.Controls;
using Quasar.Textures;
using ZombieFootball.Template;

namespace ZombieFootball.Sections
{
    class CreditsSection : Quasar.GameUtils.Sections.CreditsSection
    {
        public CreditsSection(int previousSectionId)
            : base(previousSectionId, ExtendedGameTemplate.Template)
        {
            // The first entry uses the overload taking a name, texture and contact text; the other
            // two take two names, a texture and a CreditsFunctions value given as a cast integer.
            credits.AddItem("Lorrevia Studios", TextureManager.Textures["Credits/lorrevia"], "Web: http://www.lorrevia.example \nTwitter: @lorrevia");
            credits.AddItem("Carlos Ruiz", "IronQuill", TextureManager.Textures["Credits/ironquill"], (CreditsFunctions)39);
            credits.AddItem("Javier Soto", "PixelFox", TextureManager.Textures["Credits/pixelfox"], (CreditsFunctions)95);
        }

        /// <summary>
        /// Only forwards to the base Dispose.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
        }

    }
}
