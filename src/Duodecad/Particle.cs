using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SyvoNia;

namespace Duodecad
{
    public class Particle
    {
        /// <summary>
        /// Defines the movement style to be exhibited by the particles
        /// </summary>
        public enum P_MOVE_STYLE
        {
            STATIC,
            LINEAR,
            RANDOM,
            RANDOM_LINEAR
        }

        /// <summary>
        /// Defines the fading style of particle, to allow for variation in effects - IE explosions, sparks etc..
        /// </summary>
        public enum P_FADE_STYLE
        {
            DONT_FADE,
            LINEAR,
            AFTER_DEATH
        }

        /// <summary>
        /// Graphics settings for this particle object
        /// </summary>
        private Texture2D Texture;
        private HS_Object3D ParticleObject;

        /// <summary>
        /// Size (x and y components)
        /// </summary>
        private Vector2 Size;
        private bool GravityEnabled;
        private P_MOVE_STYLE MovementType = P_MOVE_STYLE.LINEAR;
        private P_FADE_STYLE FadeType = P_FADE_STYLE.LINEAR;
        private float GravityModifier = 3.2F;

        private bool Grow = true;
        private float GrowFactor = 1.0f;

        /// <summary>
        /// Locational values of this object
        /// </summary>
        private Vector3 Position;
        private Vector3 Rotation;
        private Vector3 RotationVelocity;
        private Vector3 Velocity;
        private Vector3 MaxSpeeds;

        /// <summary>
        /// Timing variables
        /// </summary>
        private float CreationTime;
        private float LifeLength;

        /// <summary>
        /// Fading style
        /// </summary>
        private bool Fade;

        /// <summary>
        /// Used to determine if this particle needs cleanup
        /// </summary>
        public bool Dead;

        /// <summary>
        /// On some objects (custom blends) the engine doesn't like additive (or any other blend I wanted to use...) so override here
        /// </summary>
        private BlendModeOverride BlendSettings;

        /// <summary>
        /// Where this particle should get its camera from (for drawing itself)
        /// </summary>
        private SyvoNia.HS_Camera Cam;

        private ParticleQuadManager QuadManager;
        private int ThisQuadID = -1;

        /// <summary>
        /// Create a new particle object.
        /// </summary>
        /// <param name="TexturePath">2d Texture</param>
        /// <param name="Width">Particle object width</param>
        /// <param name="Height">Particle object height</param>
        /// <param name="EnableGravity">Apply gravity to this object</param>
        /// <param name="StartPosition">The starting position for this object</param>
        /// <param name="StartRotation">X, Y and Z rotations for this object</param>
        /// <param name="StartVelocity">Starting velocity - specifies movement along axes</param>
        /// <param name="LifeLengthMilisecs">How long should this object live for?</param>
        /// <param name="FadeLinear">Should this object fade linearlly or just die immediately after LifeLengthMilisecs?</param>
        /// <param name="Camera">The camera this object should use for drawing</param>
        /// <param name="TimeHandler">The game context time handler</param>
        public Particle(string TexturePath, float Width, float Height, bool EnableGravity, Vector3 StartPosition,
            Vector3 StartRotation, Vector3 StartVelocity, int LifeLengthMilisecs, bool FadeLinear, HS_Camera Camera, GameTime TimeHandler, ParticleQuadManager QuadHandler, 
            P_MOVE_STYLE MoveStyle, P_FADE_STYLE FadeStyle, float GrowFactorScale, Vector3 RotationSpeed)
        {
            InitParticle(TexturePath, Width, Height, EnableGravity, StartPosition, StartRotation, StartVelocity, LifeLengthMilisecs,
                         FadeLinear, Camera, TimeHandler, QuadHandler, MoveStyle, FadeStyle, GrowFactorScale, RotationSpeed, null);
        }

        public Particle(string TexturePath, float Width, float Height, bool EnableGravity, Vector3 StartPosition,
            Vector3 StartRotation, Vector3 StartVelocity, int LifeLengthMilisecs, bool FadeLinear, HS_Camera Camera, GameTime TimeHandler, ParticleQuadManager QuadHandler, 
            P_MOVE_STYLE MoveStyle, P_FADE_STYLE FadeStyle, float GrowFactorScale, Vector3 RotationSpeed, BlendModeOverride BlendSettings)
        {
            InitParticle(TexturePath, Width, Height, EnableGravity, StartPosition, StartRotation, StartVelocity, LifeLengthMilisecs,
                        FadeLinear, Camera, TimeHandler, QuadHandler, MoveStyle, FadeStyle, GrowFactorScale, RotationSpeed, BlendSettings);
        }

        private void InitParticle(string TexturePath, float Width, float Height, bool EnableGravity, Vector3 StartPosition,
            Vector3 StartRotation, Vector3 StartVelocity, int LifeLengthMilisecs, bool FadeLinear, HS_Camera Camera, GameTime TimeHandler, ParticleQuadManager QuadHandler,
            P_MOVE_STYLE MoveStyle, P_FADE_STYLE FadeStyle, float GrowFactorScale, Vector3 RotationSpeed, BlendModeOverride UserBlendSettings)
        {
            CreationTime = (float)TimeHandler.TotalGameTime.TotalMilliseconds;
            GrowFactor = GrowFactorScale;
            Cam = Camera;

            Texture = SystemVars.g_MainContentManager.Load<Texture2D>(TexturePath);

            MovementType = MoveStyle;

            FadeType = FadeStyle;

            BlendSettings = new BlendModeOverride();
            if (UserBlendSettings != null)
            {
                BlendSettings = UserBlendSettings;
            }
            else
            {
                // Default is additive blending with depth writes off, so overlapping particles
                // brighten each other and do not hide what lies behind them.
                BlendSettings.AlphaBlendEnable = true; BlendSettings.BlendFunc = BlendFunction.Add;
                BlendSettings.DepthBufferWriteEnable = false; BlendSettings.DestinationBlend = Blend.One;
                BlendSettings.SourceBlend = Blend.SourceAlpha;
            }

            QuadManager = QuadHandler;
            // The quad is only reserved once ClaimQuad marks it in use, so GetFreeQuadID must be
            // followed by ClaimQuad before another particle asks, or both get the same index.
            ThisQuadID = QuadManager.GetFreeQuadID();
            if (ThisQuadID != -1)
            {
                ParticleObject = QuadManager.ClaimQuad(ThisQuadID, Camera);
            }
            else
            {
                // With the pool exhausted the particle keeps no quad and skips the rest of its
                // setup; its first Update sees the null ParticleObject, marks it Dead and discards
                // ID -1, which DiscardQuad ignores because it is out of range.
                return;
            }
            ParticleObject.TextureObject(Texture);

            Size = new Vector2(Width, Height);
            GravityEnabled = EnableGravity;

            Position = StartPosition;
            Rotation = StartRotation;
            Velocity = StartVelocity;
            RotationVelocity = RotationSpeed;
                        
            // MaxSpeeds keeps the starting velocity as the per-axis limit for the random styles;
            // LINEAR never reads it, so it stays zero there.
            if (MoveStyle != P_MOVE_STYLE.LINEAR)
            {
                MaxSpeeds = Velocity;
            }

            // RANDOM_LINEAR picks one random velocity within plus or minus the given speed per
            // axis at creation and then keeps it, while RANDOM picks again every update; an axis
            // given zero speed stays still.
            if (MoveStyle == P_MOVE_STYLE.RANDOM_LINEAR)
            {
                if (MaxSpeeds.X != 0.0f)
                {
                    Velocity.X = (float)UtilityFunctions.RandomNumberDouble(-MaxSpeeds.X, MaxSpeeds.X);
                }

                if (MaxSpeeds.Y != 0.0f)
                {
                    Velocity.Y = (float)UtilityFunctions.RandomNumberDouble(-MaxSpeeds.Y, MaxSpeeds.Y);
                }

                if (MaxSpeeds.Z != 0.0f)
                {
                    Velocity.Z = (float)UtilityFunctions.RandomNumberDouble(-MaxSpeeds.Z, MaxSpeeds.Z);
                }
                    
            }

            LifeLength = LifeLengthMilisecs;

            Fade = FadeLinear;

            // Every quad in the pool is shared, so the blend settings must be reapplied on each
            // claim or the previous user's settings would remain.
            ParticleObject.OverrideBlendSettings(BlendSettings.AlphaBlendEnable, BlendSettings.DestinationBlend,
                                                 BlendSettings.SourceBlend, BlendSettings.DepthBufferWriteEnable, BlendSettings.BlendFunc);
        }

        /// <summary>
        /// Update this object - ideally this should happen before any drawing is scheduled, and after phsyics updates
        /// </summary>
        /// <param name="TimeHandler"></param>
        public void Update(GameTime TimeHandler)
        {
            // RANDOM and STATIC reset the velocity before the move, so any gravity added on the
            // last update is thrown away for them; LINEAR and RANDOM_LINEAR keep their velocity
            // across updates.
            switch (MovementType)
            {                
                case P_MOVE_STYLE.RANDOM:
                    if (MaxSpeeds.X != 0.0f)
                    {
                        Velocity.X = (float)UtilityFunctions.RandomNumberDouble(-MaxSpeeds.X, MaxSpeeds.X);
                    }

                    if (MaxSpeeds.Y != 0.0f)
                    {
                        Velocity.Y = (float)UtilityFunctions.RandomNumberDouble(-MaxSpeeds.Y, MaxSpeeds.Y);
                    }

                    if (MaxSpeeds.Z != 0.0f)
                    {
                        Velocity.Z = (float)UtilityFunctions.RandomNumberDouble(-MaxSpeeds.Z, MaxSpeeds.Z);
                    }
                    break;
                case P_MOVE_STYLE.STATIC:
                    Velocity = Vector3.Zero;
                    break;
            }

            // Move the object
            Position += Velocity;

            // Gravity?
            if (GravityEnabled)
            {
                // Gravity is applied after the move, so it first changes position on the next
                // update.
                Velocity.Y -= GravityModifier;
            }

            // Rotation
            Rotation += RotationVelocity;

            // Just make sure we don't try any rendering on our cache quad that gets disabled
            if (ParticleObject == null)
            {
                Dead = true;
                QuadManager.DiscardQuad(ThisQuadID);
                return;
            }
            // Update the particle object to where we are
            ParticleObject.Position = Position;
            ParticleObject.Rotation = Rotation;

            // Fading
            float TimeAliveMils = (float)TimeHandler.TotalGameTime.TotalMilliseconds - CreationTime;            

            if (Fade)
            {
                // Scaling by 100 and then by 0.01 cancels out, so this is the plain fraction of
                // life used: 500 ms into a 2000 ms life gives 0.25 and an alpha of 0.75.
                float RelativeTimeAlive = (TimeAliveMils / LifeLength) * 100.0f;
                RelativeTimeAlive *= 0.01F;
                float NewAlpha = 1.0f - RelativeTimeAlive;
                ParticleObject.fAlpha = NewAlpha;
            }
            // Alpha is capped at 0.4 on every update whether or not fading is on, so a fading
            // particle stays at 0.4 until it has used 60% of its life and only then drops toward
            // zero.
            if (ParticleObject.fAlpha > 0.4f)
            {
                ParticleObject.fAlpha = 0.4f;
            }

            // Growing
            if (Grow)
            {
                float RelativeTimeAlive = (TimeAliveMils / LifeLength) * 100.0f;
                RelativeTimeAlive *= 0.01F;
                
                // Scale rises linearly from 1 at birth to 1 + GrowFactor at the end of life; with
                // a factor of 1.2, half way through the quad is drawn at 1.6.
                ParticleObject.fScale = 1.0f + ((RelativeTimeAlive) * GrowFactor);
            }

            // Check to see if we should die

            if (TimeAliveMils > LifeLength)
            {
                Dead = true;
                QuadManager.DiscardQuad(ThisQuadID);
            }            
            
        }

        /// <summary>
        /// Draw this object - should be called after Update. Draw should be called in draw method (presumably)
        /// </summary>
        public void Draw()
        {
            if (ParticleObject != null && !Dead)
            {
                ParticleObject.DrawObject();
            }
        }

    }

    /// <summary>
    /// One pooled quad built once; InUse is the only record of ownership and is set by GetQuad and
    /// cleared by Discard.
    /// </summary>
    public class ParticleQuad
    {
        private HS_Object3D Quad;
        private bool InUse;

        public ParticleQuad(Vector2 WidthHeight)
        {
            InUse = false;
            Quad = new HS_Object3D(Game1.graphics.GraphicsDevice, Game1.ContentMgr);         
            Quad.MakeQuad(WidthHeight.X, WidthHeight.Y);
        }

        public HS_Object3D GetQuad(HS_Camera camera)
        {
            Quad.AttachCamera(camera, true);
            // Alpha is reset because a reused quad may hold the faded value from its last
            // particle.
            Quad.fAlpha = 1.0f;
            Quad.ShowObject();
            
            InUse = true;
            return Quad;
        }

        public bool IsInUse()
        {
            return InUse;
        }

        public void Discard()
        {
            InUse = false;
            Quad.HideObject();
        }
    }

    /// <summary>
    /// Fixed pool of quads made up front; the pool never grows, so spawns beyond the cache size get
    /// no quad and die on their first update.
    /// </summary>
    public class ParticleQuadManager
    {
        private List<ParticleQuad> QuadList;

        public ParticleQuadManager(int CacheAmount)
        { 
            QuadList = new List<ParticleQuad>();
            for (int i = 0; i < CacheAmount; i++)
            {
                ParticleQuad newQuad = new ParticleQuad(new Vector2(1.0f, 1.0f));
                
                QuadList.Add(newQuad);                
            }
        }

        /// <summary>
        /// Grab a free Particle ID
        /// </summary>
        /// <returns></returns>
        public int GetFreeQuadID()
        {
            for (int i = 0; i < QuadList.Count; i++ )
            {
                if (!QuadList[i].IsInUse())
                {
                    return i; // Quad at this index is available!
                }
            }
            return -1; // No Quads available.
        }

        public HS_Object3D ClaimQuad(int ID, HS_Camera camera)
        {
            if (ID >= 0 && ID < QuadList.Count)
            {
                if (!QuadList[ID].IsInUse())
                {
                    return QuadList[ID].GetQuad(camera);
                }
            }
            return null;
        }

        public void DiscardQuad(int ID)
        {
            // Out-of-range IDs, including -1, and quads already free are ignored, so discarding
            // twice does nothing.
            if (ID >= 0 && ID < QuadList.Count)
            {
                if (QuadList[ID].IsInUse())
                {
                    QuadList[ID].Discard();
                }
            }
        }
    }

    public class HS_Particle3D
    {
        List<Particle> ParticleCollection;
        GameTime TimeHandler;
        HS_Camera Camera;
        ParticleQuadManager QuadHandler;

        /// <summary>
        /// The 3D particle class, which controls the creation and maintenence of particle collections.
        /// </summary>
        /// <param name="GameTimeHandler">The GameTime object from the game context</param>
        /// <param name="ActiveCamera">The camera to tell every particle object to use for rendering</param>
        public HS_Particle3D(GameTime GameTimeHandler, HS_Camera ActiveCamera)
        {
            ParticleCollection = new List<Particle>(100); // 100 as a ball park starting amount, the list WILL auto expand, so don't worry
            TimeHandler = GameTimeHandler;
            Camera = ActiveCamera;
            QuadHandler = new ParticleQuadManager(200);
        }

        public void DrawParticles()
        {
            for (int i = 0; i < ParticleCollection.Count; i++)
            {
                ParticleCollection[i].Draw();
            }
        }

        public void UpdateParticles()
        {
            // Walking backwards lets RemoveAt drop dead particles without skipping the next entry.
            for (int i = ParticleCollection.Count - 1; i >= 0; i--)
            {
                if (ParticleCollection[i].Dead)
                {
                    ParticleCollection.RemoveAt(i);
                    continue;
                }
                // The stored GameTime is used, so the particles' times come from whatever that
                // object holds when Update runs.
                ParticleCollection[i].Update(TimeHandler);
            }
        }

        /// <summary>
        /// Create a random moving region effect
        /// </summary>
        /// <param name="TexturePath">The Particle texture ie main_content/grass.jpg</param>
        /// <param name="Velocity">Particles will travel in x,y and z based on this</param>
        /// <param name="TopLeft">The top left of the region of particles</param>
        /// <param name="AreaWidthHeight">Determines the bottom right of the region, with adition to TopLeft</param>
        /// <param name="Spread">The space between particles. I.E. if this was 10, the particle objects would be drawn 10 units apart</param>
        /// <param name="LifeLength">How long should the particle objects last for? In milliseconds</param>
        /// <param name="GrowScaleFactor">How much should the particle objects scale up by?</param>
        /// <param name="Rotation">How much should the particle objects rotate by over their lifetime?</param>
        public void CreateRandomMoveEffect(string TexturePath, Vector3 Velocity, Vector3 TopLeft, Vector2 AreaWidthHeight, float Spread, int LifeLength, float GrowScaleFactor, Vector3 Rotation)
        {
            CreateRandomMoveEffect(TexturePath, Velocity, TopLeft, AreaWidthHeight, Spread,
                                    LifeLength, GrowScaleFactor, Rotation, null);
        }

        public void CreateRandomMoveEffect(string TexturePath, Vector3 Velocity, Vector3 TopLeft, Vector2 AreaWidthHeight, float Spread, int LifeLength, float GrowScaleFactor, Vector3 Rotation, BlendModeOverride BlendSettings)
        {            
            // Columns run left to right and rows downward from TopLeft, both ends included: a 10
            // by 10 area with a spread of 5 gives 3 by 3 = 9 particles. A spread of zero or less
            // never ends the loops.
            for (float i = TopLeft.X; i <= TopLeft.X + AreaWidthHeight.X; i += Spread)
            {
                for (float j = TopLeft.Y; j >= TopLeft.Y - AreaWidthHeight.Y; j -= Spread)
                {
                    Particle newParticle = new Particle(TexturePath, 1.0f, 1.0f, false, 
                        new Vector3(i, j, TopLeft.Z), 
                        new Vector3(0.0f, 0.0f, 0.0f),
                        Velocity, LifeLength, true, Camera, TimeHandler, QuadHandler, Particle.P_MOVE_STYLE.RANDOM_LINEAR, Particle.P_FADE_STYLE.LINEAR,
                        GrowScaleFactor, Rotation, BlendSettings);
                    ParticleCollection.Add(newParticle);
                }
            }
        }

        /// <summary>
        /// The top edge is at TopLeft.Y and the square reaches down by its height, so the bottom
        /// corners sit at TopLeft.Y minus SquareWidthHeight.Y.
        /// </summary>
        public void CreateSquareCornerSpread(string TexturePath, Vector3 TopLeft, Vector2 SquareWidthHeight, float ParticleSpeed)
        {
            Particle topleft, topright, bottomleft, bottomright;

            Vector3 Velocity = new Vector3();
            Vector3 Pos = new Vector3();
            Vector3 Rotation = new Vector3(0.0f, 0.0f, 0.0f);
            int LifeAmount = 2000;
            // The passed speed is replaced here, so every corner particle moves 0.05 units per
            // axis each update.
            ParticleSpeed = 0.05f;

            Particle.P_MOVE_STYLE MoveType = Particle.P_MOVE_STYLE.LINEAR;
            Particle.P_FADE_STYLE FadeType = Particle.P_FADE_STYLE.LINEAR;

            // Each corner moves diagonally away from the square's centre, with its Z rotation
            // turned by 90 degrees per corner.
            Velocity.X = -ParticleSpeed;
            Velocity.Y = ParticleSpeed;
            Pos = TopLeft;
            Rotation.Z = MathHelper.ToRadians(90.0f);
            topleft = new Particle(
                TexturePath, 1.0f, 1.0f, false, Pos, Rotation, Velocity, LifeAmount, 
            
                true, Camera, TimeHandler, QuadHandler,
                MoveType, FadeType, 1.2f, new Vector3());

            Velocity.X = ParticleSpeed;
            Velocity.Y = ParticleSpeed;
            Pos = TopLeft;
            Pos.X += SquareWidthHeight.X;
            Rotation.Z = MathHelper.ToRadians(0.0f);
            topright = new Particle(
                TexturePath, 1.0f, 1.0f, false, Pos, Rotation, Velocity, LifeAmount,

                true, Camera, TimeHandler, QuadHandler,
                MoveType, FadeType, 1.2f, new Vector3());

            Velocity.X = -ParticleSpeed;
            Velocity.Y = -ParticleSpeed;
            Pos = TopLeft;
            Pos.Y -= SquareWidthHeight.Y;
            Rotation.Z = MathHelper.ToRadians(180.0f);
            bottomleft = new Particle(
                TexturePath, 1.0f, 1.0f, false, Pos, Rotation, Velocity, LifeAmount,

                true, Camera, TimeHandler, QuadHandler,
                MoveType, FadeType, 1.2f, new Vector3());

            Velocity.X = ParticleSpeed;
            Velocity.Y = -ParticleSpeed;
            Pos = TopLeft;
            Pos.X += SquareWidthHeight.X;
            Pos.Y -= SquareWidthHeight.Y;
            Rotation.Z = MathHelper.ToRadians(270.0f);
            bottomright = new Particle(
                TexturePath, 1.0f, 1.0f, false, Pos, Rotation, Velocity, LifeAmount,

                true, Camera, TimeHandler, QuadHandler,
                MoveType, FadeType, 1.2f, new Vector3());

            ParticleCollection.Add(topleft);
            ParticleCollection.Add(topright);
            ParticleCollection.Add(bottomleft);
            ParticleCollection.Add(bottomright);
        }

    }
}
