/*
 * Starts the game through GameHarness and checks that its shipped content matches what the code
 * expects of it. The first test checks the deck's rules: unique names, enough cards of level five
 * or below, a low border, the three prize borders and seven elements. It also checks that every
 * card face loads. The second test waits for loading and then checks effect semantics, parameters
 * and techniques by name, the meshes each model must have and two properties of every font. It
 * also checks that each sound cue and variable can be used without throwing.
 */
using System.Collections.Generic;
using System.Linq;
using Duodecad;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using SyvoNia;
using Xunit;

namespace Duodecad.Tests
{
    public class ContentTests
    {
        [Fact]
        public void TheDeckMeetsEveryConstraintTheGamePutsOnIt()
        {
            using (GameHarness game = new GameHarness())
            {
                List<GameCard> cards = SystemVars.g_MainCardDeck.AllCards;

                Assert.Equal(cards.Count, cards.Select(c => c.CardName).Distinct().Count());
                // (int)CardBorder + 1 is the card's level as the library screen shows it, so a
                // border value of 4 counts as level 5 and passes, while 5 does not. The shop
                // stocks cards by this same rule, so the shop must offer at least eleven.
                Assert.True(cards.Count(c => (int)c.CardBorder + 1 <= 5) >= 11);
                Assert.Contains(cards, c => c.CardBorder <= CARD_BORDERS.SILVER);
                foreach (CARD_BORDERS prize in new[] { CARD_BORDERS.SAPPHIRE, CARD_BORDERS.RUBY, CARD_BORDERS.DIAMOND })
                    Assert.Contains(cards, c => c.CardBorder == prize);
                // The count must be exactly seven, not at least seven, so an eighth element value
                // in the deck fails too.
                Assert.Equal(7, cards.Select(c => c.CardElement).Distinct().Count());
                foreach (GameCard card in cards)
                {
                    // The last four characters of CardTexture are cut off to give the asset name,
                    // so "Knight.png" becomes "Knight". A name shorter than four characters throws
                    // here.
                    string face = card.CardTexture.Substring(0, card.CardTexture.Length - 4);
                    Assert.NotNull(Game1.ContentMgr.Load<Texture2D>("DATA_2D\\CARDS\\" + face));
                }
            }
        }

        [Fact]
        public void EveryEffectModelFontAndCueLoadsWithTheNamesTheCodeUses()
        {
            using (GameHarness game = new GameHarness())
            {
                // This is called before any effect, font or sound bank is read. The deck test
                // above does without it.
                game.WaitForLoading();

                // Each of the three effects must expose all eight scene semantics and gLamp0Pos. A
                // missing one returns null and fails NotNull.
                string[] scene = { "WORLD", "WorldInverseTranspose", "PROJECTION", "VIEW", "VIEWINVERSE", "EYEPOS", "WORLDVIEWPROJECTION", "WORLDVIEW" };
                foreach (string name in new[] { "NVIDIA-Metal", "HS_SphereMap", "NVIDIA-ReliefMapping" })
                {
                    Effect effect = HS_Effects.GetEffect(name);
                    foreach (string semantic in scene)
                        Assert.NotNull(effect.Parameters.GetParameterBySemantic(semantic));
                    Assert.NotNull(effect.Parameters["gLamp0Pos"]);
                }
                Assert.NotNull(HS_Effects.GetEffect("NVIDIA-Metal").Techniques["Textured"]);
                Assert.NotNull(HS_Effects.GetEffect("HS_SphereMap").Parameters["gAlphaValue"]);
                Effect relief = HS_Effects.GetEffect("NVIDIA-ReliefMapping");
                foreach (string technique in new[] { "normal_mapping", "relief_mapping", "parallax_mapping" })
                    Assert.NotNull(relief.Techniques[technique]);
                Assert.NotNull(relief.Parameters["gTileCount"]);
                Assert.NotNull(relief.Parameters["gReliefTexture"]);
                Assert.NotNull(SystemVars.g_BrightnessEffect.Parameters["BrightnessPercent"]);

                Effect blur = Game1.ContentMgr.Load<Effect>("EFFECTS\\GaussianBlur");
                // Only the lengths are compared, so any sample count passes as long as weights and
                // offsets agree.
                Assert.Equal(blur.Parameters["SampleWeights"].Elements.Count, blur.Parameters["SampleOffsets"].Elements.Count);
                Effect combine = Game1.ContentMgr.Load<Effect>("EFFECTS\\BloomCombine");
                foreach (string name in new[] { "BloomIntensity", "BaseIntensity", "BloomSaturation", "BaseSaturation" })
                    Assert.NotNull(combine.Parameters[name]);
                Assert.NotNull(Game1.ContentMgr.Load<Effect>("EFFECTS\\BloomExtract").Parameters["BloomThreshold"]);

                var meshes = new Dictionary<string, string[]>
                {
                    { "Cursor", new[] { "pointer", "gears", "middle" } },
                    { "DuoBoard", Enumerable.Range(1, 12).SelectMany(i => new[] { "cell" + i, "gem" + i })
                        .Concat(new[] { "board_bottom", "board_mid", "slats_merged", "stuff", "pipes_merged", "gears", "plaque", "glass" }).ToArray() },
                };
                // Every distinct card model must hold the six card meshes. A card model named
                // Cursor or DuoBoard would replace that entry's mesh list.
                foreach (string model in SystemVars.g_MainCardDeck.AllCards.Select(c => c.CardModel).Distinct())
                    meshes[model] = new[] { "top", "bottom", "border", "sides", "gems", "gold" };
                foreach (var model in meshes)
                {
                    // The model is first loaded through the game's HS_Object3D, which must not
                    // throw. It is then loaded again from the content manager so its meshes can be
                    // read by name.
                    HS_Object3D loaded = new HS_Object3D(game.Game.GraphicsDevice, Game1.ContentMgr);
                    loaded.LoadModel("DATA_3D\\" + model.Key);
                    Model data = Game1.ContentMgr.Load<Model>("DATA_3D\\" + model.Key);
                    foreach (string mesh in model.Value)
                        Assert.True(data.Meshes.Any(m => m.Name == mesh), model.Key + " has no mesh " + mesh);
                }

                foreach (SpriteFont font in new[] { HS_Text.ScoreFont, HS_Text.DialogFont, HS_Text.MenuMainFont, HS_Text.MenuSmallFontSimple, HS_Text.GameCommentryFont })
                {
                    // Every listed font must include U+00A4 and have a default character set.
                    Assert.Contains('\u00a4', font.Characters);
                    Assert.NotNull(font.DefaultCharacter);
                }

                // Nothing is asserted for sound: the cues and variables pass as long as fetching,
                // playing and setting them do not throw.
                foreach (string cue in new[] { "SFX_Gameplay_Capture", "SFX_Gameplay_NavigateCardField", "SFX_Gameplay_PlaceCard", "SFX_Gameplay_SelectCard", "Music_Gameplay", "Music_BattleEndLoop" })
                    SystemVars.g_XActGameplaySoundBank.GetCue(cue).Play();
                foreach (string cue in new[] { "SFX_Menu_Navigate", "SFX_Menu_Back", "SFX_MenuSelect", "SFX_Menu_CardScroll" })
                    SystemVars.g_XActMenuSoundBank.GetCue(cue).Play();
                Cue music = SystemVars.g_XActMenuSoundBank.GetCue("Music_Menu");
                music.SetVariable("InteractiveMusic_Layer2", 50);
                music.SetVariable("InteractiveMusic_Layer3", 50);
                SystemVars.g_XActEngine.SetGlobalVariable("VolumeKnob_Music", 50);
            }
        }
    }
}
