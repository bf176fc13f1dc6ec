using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

using System;
using System.Collections.Generic;
using System.Linq;

namespace SyvoNia
{
    /// <summary>
    /// A 3D shape object
    /// </summary>
    public class HS_Object3D
    {
        BlendState OverrideBlendState = BlendState.AlphaBlend;
        /// <summary>
        /// Default blend state
        /// </summary>
        BlendState DefaultBlendState = BlendState.AlphaBlend;

        // Object position and rotation
        public Vector3 Position = new Vector3(0, 0, 0);
        public Vector3 Rotation = new Vector3(0, 0, 0);

        /// <summary>
        /// Model data
        /// </summary>
        private Model BaseModel = null; // The base model

        /// <summary>
        /// This objects ID. This is used to sort objects prior to rendering. Objects with the same ID will be sorted by render time.
        /// </summary>
        public int ObjectID = -1;
        public float fScale = 1;
        public float fAlpha = 1.0f;
        public Texture2D ObjectTexture = null;
        public bool bHidden = false;
        public bool bLight = true;
        List<HS_Camera> AttachedCameras = null;
        List<MeshProperties> MeshCustomData = null; // List of mesh custom settings

        private bool IsPrimitive = false; // Primitive shapes can not contain a Model
        private HS_PRIMITIVE_TYPE HS_PrimitiveType = HS_PRIMITIVE_TYPE.PT_QUAD; // Primitive data

        /// <summary>
        /// Class pointer for the quad object
        /// </summary>
        HS_Quad QuadObj = null;
        HS_Quad QuadObjReverse = null;
        HS_Cube CubeObj = null;
        HS_Ramp RampObj = null;

        /// <summary>
        /// Vertex declaration information which defines what parameters will be injected into the vertex shader
        /// </summary>
        VertexDeclaration VertexDec;

        /// <summary>
        /// A custom effect to be applied to this mesh object
        /// </summary>
        public Effect CustomEffect = null;

        /// <summary>
        /// A generic lit shape effect for drawing primitive shapes
        /// </summary>
        BasicEffect GenericEffect = null;

        /// <summary>
        /// Blend override states
        /// </summary>
        BlendModeOverride BlendOverrideSettings = new BlendModeOverride();
        bool OverrideBlend = false; // Do we override default blend settings?

        private GraphicsDevice ActiveGfxDevice;
        private ContentManager ActiveContentManager;

        /// <summary>
        /// Temporary method to wrap bump map and single channel texture
        /// </summary>
        public Texture2D NormalTextureHack;

        /// <summary>
        /// Shader Support
        /// </summary>
        List<Effect> MeshEffects; // Specific shaders for an in depth mesh object
        Dictionary<string, Dictionary<string, float>> MeshShaderParameters = null;




        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="GfxDevice">An XNA GraphicsDevice</param>
        /// <param name="ContentMgr">An XNA Content Manager</param>
        public HS_Object3D(GraphicsDevice GfxDevice, ContentManager ContentMgr)
        {
            ActiveGfxDevice = GfxDevice;
            ActiveContentManager = ContentMgr;

            // Setup shader storage
            MeshEffects = new List<Effect>();
        }

        /// <summary>
        /// Over rides the default quad blend settings
        /// </summary>
        /// <param name="BlendMode">The blend mode to use</param>
        /// <param name="BlendFunction">The blend function to use</param>
        public void OverrideBlendSettings(Blend BlendMode, BlendFunction BlendFunction)
        {
        }

        /// <summary>
        /// Over rides the default quad blend settings
        /// </summary>
        /// <param name="AlphaBlendEnable">Enables alpha blend</param>
        /// <param name="DestinationBlend">Enables destination blend</param>
        /// <param name="SourceBlend">Enables source blend</param>
        /// <param name="DepthBufferWriteEnable">Enables depth buffer writes</param>
        /// <param name="BlendFunc">The blend function to use</param>
        public void OverrideBlendSettings(bool AlphaBlendEnable, Blend DestinationBlend, Blend SourceBlend, bool DepthBufferWriteEnable, BlendFunction BlendFunc)
        {
            BlendOverrideSettings.AlphaBlendEnable = AlphaBlendEnable;
            BlendOverrideSettings.BlendFunc = BlendFunc;
            BlendOverrideSettings.DepthBufferWriteEnable = DepthBufferWriteEnable;
            BlendOverrideSettings.DestinationBlend = DestinationBlend;
            BlendOverrideSettings.SourceBlend = SourceBlend;
            OverrideBlendState = !AlphaBlendEnable ? BlendState.Opaque : new BlendState
            {
                ColorSourceBlend = SourceBlend, AlphaSourceBlend = SourceBlend,
                ColorDestinationBlend = DestinationBlend, AlphaDestinationBlend = DestinationBlend,
                ColorBlendFunction = BlendFunc, AlphaBlendFunction = BlendFunc
            };

            OverrideBlend = true;
        }

        /// <summary>
        /// Restore the default blend mode
        /// </summary>
        public void RestoreBlendSettings()
        {
            OverrideBlend = false;
        }

        /// <summary>
        /// Makes a quad
        /// </summary>
        /// <param name="Width">REAL-WORLD width</param>
        /// <param name="Height">REAL-WORLD height</param>
        public void MakeQuad(float Width, float Height)
        {
            if (GenericEffect != null) GenericEffect.Dispose();
            GenericEffect = new BasicEffect(ActiveGfxDevice);
            IsPrimitive = true;
            HS_PrimitiveType = HS_PRIMITIVE_TYPE.PT_QUAD;
            // Layout is position (12 bytes), normal at offset 12, texture coordinate at offset 24,
            // for 32 bytes per vertex.
            VertexDec = new VertexDeclaration(new VertexElement[] {
                        new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
                        new VertexElement( sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0 ),
                        new VertexElement( (sizeof(float) * 6), VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0 ),
                });
            QuadObj = new HS_Quad(Vector3.Zero, Vector3.Backward, Vector3.Up, Width, Height, true);
            QuadObjReverse = new HS_Quad(Vector3.Zero, Vector3.Forward, Vector3.Up, Width, Height, false);
        }

        /// <summary>
        /// Makes a cube
        /// </summary>
        /// <param name="Width">REAL-WORLD width</param>
        /// <param name="Height">REAL-WORLD height</param>
        /// <param name="Depth">REAL-WORLD depth</param>
        public void MakeCube(float Width, float Height, float Depth)
        {
            if (GenericEffect != null) GenericEffect.Dispose();
            GenericEffect = new BasicEffect(ActiveGfxDevice);
            IsPrimitive = true;
            HS_PrimitiveType = HS_PRIMITIVE_TYPE.PT_CUBE;
            VertexDec = new VertexDeclaration(new VertexElement[] {
                        new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
                        new VertexElement( sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0 ),
                        new VertexElement( (sizeof(float) * 6), VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0 ),
                });
            CubeObj = new HS_Cube(Vector3.Zero, new Vector3(Width, Height, Depth), ActiveGfxDevice);
        }

        /// <summary>
        /// Makes a ramp
        /// </summary>
        /// <param name="Width">REAL-WORLD width</param>
        /// <param name="Height">REAL-WORLD height</param>
        /// <param name="Depth">REAL-WORLD depth</param>
        public void MakeRamp(float Width, float Height, float Depth, float HeightOffset)
        {
            if (GenericEffect != null) GenericEffect.Dispose();
            GenericEffect = new BasicEffect(ActiveGfxDevice);
            IsPrimitive = true;
            HS_PrimitiveType = HS_PRIMITIVE_TYPE.PT_RAMP;
            VertexDec = new VertexDeclaration(new VertexElement[] {
                        new VertexElement( 0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0 ),
                        new VertexElement( sizeof(float) * 3, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0 ),
                        new VertexElement( (sizeof(float) * 6), VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0 ),
                });
            RampObj = new HS_Ramp(Vector3.Zero, new Vector3(Width, Height, Depth), HeightOffset, ActiveGfxDevice);
        }

        /// <summary>
        /// Loads a model into this object
        /// </summary>
        /// <param name="AssetPath">Path to the model in the content pipeline</param>
        public void LoadModel(string AssetPath)
        {
            // Attampt to load the model
            if (BaseModel != null)
            {
                BaseModel = null; // Free the model from memory
            }
            
            // The content manager caches assets by path, so loading the same path again returns
            // the same Model instance shared with other users of that manager.
            BaseModel = ActiveContentManager.Load<Model>(AssetPath);
            
            // Clear existing lists  
            if (MeshCustomData != null)
            {
                MeshCustomData.Clear();
            }

            // Reset variables
            ObjectID = -1;
            fScale = 1.0f;
            fAlpha = 1.0f;
            ObjectTexture = null;
            bHidden = false;
            bLight = true;
        }

        /// <summary>
        /// Sets a mesh's texture and render method
        /// </summary>
        /// <param name="MeshName">The name of the mesh to retexture</param>
        /// <param name="Texture">The texture to texture with (!)</param>
        /// <param name="CustomEffect">The XNA effect. NOTE: You must define a texture slot before using a custom effect.</param>
        public void SetCustomMeshData(string MeshName, Texture2D Texture, string CustomEffect)
        {
            string MeshNameLower = MeshName.ToLower();
            int MeshCustomDataRef = -1; // This is the number of the mesh in the internal list
            MeshProperties NewMeshData = new MeshProperties();

            if (MeshCustomData == null)
            {
                MeshCustomData = new List<MeshProperties>();
            }
            else
            {
                for (int i = 0; i < MeshCustomData.Count; i++)
                {
                    // Names are compared exactly, case included; the lowered copy is not used in
                    // the match.
                    if (MeshCustomData[i].MeshName == MeshName)
                    {
                        MeshCustomDataRef = i;
                        // The stored entry is cloned and later written back as another clone, so
                        // the list never shares an instance with the caller or with NewMeshData.
                        NewMeshData = MeshCustomData[i].Clone();
                        break;
                    }
                }
            }

            // MeshID is reset to -1 on every update, whether the entry is new or existing.
            NewMeshData.MeshID = -1;

            // A null texture or null effect name leaves the earlier value in place, so a call can
            // update one field without clearing the other.
            if (Texture != null)
            {
                NewMeshData.MeshTex = Texture;
            }

            if (CustomEffect != null)
            {
                NewMeshData.CustomEffect = CustomEffect;
                NewMeshData.UseCustomEffect = true;
            }

            // Update and save mesh data
            NewMeshData.MeshName = MeshName;
            // -1 means no existing entry matched, so a new one is appended; otherwise the entry is
            // replaced in place and keeps its list position.
            if (MeshCustomDataRef == -1)
            {
                MeshCustomData.Add(NewMeshData);
            }
            else
            {
                MeshCustomData[MeshCustomDataRef] = NewMeshData.Clone();
            }
        }

        /// <summary>
        /// Deletes this object. After recieving a call to this object, please set this object to null.
        /// Example: TestTown.DeleteObject(); TestTown = null
        /// Warning: Do not manipulate or use this object after calling this method.
        /// </summary>
        public void DeleteObject()
        {
            if (MeshCustomData != null)
            {
                MeshCustomData.Clear();
                MeshCustomData = null;
            }

            if (CustomEffect != null)
            {
                // The custom effect is disposed here, so it must not be shared with other objects
                // still drawing with it.
                CustomEffect.Dispose();
                CustomEffect = null;
            }
            if (AttachedCameras != null)
            {
                AttachedCameras.Clear();
                AttachedCameras = null;
            }
            if (GenericEffect != null)
            {
                GenericEffect.Dispose();
                GenericEffect = null;
            }
            BaseModel = null;
            QuadObj = null;
        }

        /// <summary>
        /// Applies a texture to a mesh within this object
        /// </summary>
        /// <param name="MeshName">The mesh in the model to texture</param>
        /// <param name="Tex">The texture to apply</param>
        public void TextureObjectMesh(string MeshName, Texture2D Tex)
        {
            SetCustomMeshData(MeshName, Tex, null);
        }

        /// <summary>
        /// Sets the object mesh shader/effect
        /// </summary>
        /// <param name="MeshName">The target mesh to apply the effect to</param>
        /// <param name="EffectName">The effect to apply to the mesh</param>
        public void SetMeshEffect(string MeshName, string EffectName)
        {
            // An effect name that HS_Effects does not know leaves the object unchanged.
            if (HS_Effects.EffectExists(EffectName) == false)
            {
                return;
            }

            // Add shader data
            int MeshRef = GetMeshID(MeshName); // Used to set the effect on a specific mesh
            Effect LoadedEffect = HS_Effects.GetEffect(EffectName);
            // Every call appends to MeshEffects, even when the mesh name is not found, so the list
            // grows with each call.
            MeshEffects.Add(LoadedEffect);

            // An unknown mesh name gives -1 and the effect is stored but assigned to nothing.
            if (MeshRef != -1)
            {
                // Loop through all parts of the mesh and assign them the effect
                // There is normally only one part per mesh
                foreach (ModelMeshPart MyMesh in BaseModel.Meshes[MeshRef].MeshParts)
                {
                    // The effect just added is always the last element, so this assigns the
                    // freshly loaded effect to every part of the mesh.
                    MyMesh.Effect = MeshEffects[MeshEffects.Count - 1];
                }
            }
        }

        /// <summary>
        /// Sets an effect technique
        /// </summary>
        /// <param name="MeshName">The target mesh to apply the effect to</param>
        /// <param name="TechniqueName">The effect technique</param>
        public void SetMeshEffectTechnique(string MeshName, string TechniqueName)
        {
            int MeshRef = GetMeshID(MeshName);
            if (MeshRef != -1)
            {
                int TechID;
                foreach (ModelMeshPart MyMesh in BaseModel.Meshes[MeshRef].MeshParts)
                {
                    // Each mesh part is searched separately, so parts with different effects only
                    // switch where that technique exists.
                    TechID = FindTechniqueID(MyMesh.Effect, TechniqueName);
                    if (TechID != -1)
                    {
                        MyMesh.Effect.CurrentTechnique = MyMesh.Effect.Techniques[TechID];
                    }
                }
            }
        }

        /// <summary>
        /// Sets an effect parameter
        /// </summary>
        /// <param name="MeshName">The target mesh to apply the effect to</param>
        /// <param name="ParamName">The parameter name</param>
        /// <param name="TextureParameter">A 2d texture to apply to the parameter</param>
        public void SetMeshEffectParameter(string MeshName, string ParamName, Texture2D TextureParameter)
        {
            int MeshRef = GetMeshID(MeshName);
            if (MeshRef != -1)
            {
                foreach (ModelMeshPart MyMesh in BaseModel.Meshes[MeshRef].MeshParts)
                {
                    // Parts whose effect lacks the parameter are left alone rather than raising an
                    // error.
                    if (MyMesh.Effect.Parameters[ParamName] != null)
                    {
                        MyMesh.Effect.Parameters[ParamName].SetValue(TextureParameter);
                    }
                }
            }
        }

        /// <summary>
        /// Sets an effect parameter
        /// </summary>
        /// <param name="MeshName">The target mesh to apply the effect to</param>
        /// <param name="ParamName">The parameter name</param>
        /// <param name="FloatParameter">The value of the parameter</param>
        public void SetMeshEffectParameter(string MeshName, string ParamName, float FloatParameter)
        {
            if (MeshShaderParameters == null)
            {
                MeshShaderParameters = new Dictionary<string, Dictionary<string, float>>();
            }

            // Float parameters are only stored here; DrawObject pushes them each frame, and only
            // to meshes whose effect is not a BasicEffect.
            if (MeshShaderParameters.ContainsKey(MeshName) == false)
            {
                MeshShaderParameters[MeshName] = new Dictionary<string, float>();
                
            }

            if (MeshShaderParameters[MeshName].ContainsKey(ParamName) == false)
            {
                // Add the parameter to the list
                MeshShaderParameters[MeshName].Add(ParamName, FloatParameter);
                
            }
            else
            {
                MeshShaderParameters[MeshName][ParamName] = FloatParameter;
            }
        }

        /// <summary>
        /// Internal function used to discover technique information
        /// </summary>
        /// <param name="effect">The effect object</param>
        /// <param name="TechniqueName">The name of the technique</param>
        /// <returns>The ID of the technique</returns>
        private int FindTechniqueID(Effect effect, string TechniqueName)
        {
            for (int i = 0; i < effect.Techniques.Count; i++)
            {
                // Technique names are compared without case, unlike mesh names in GetMeshID.
                if (effect.Techniques[i].Name.ToLower() == TechniqueName.ToLower())
                {
                    return i;
                }
            }
            return -1;
        }

        private int GetMeshID(string MeshName)
        {
            // Needs a loaded model; the first mesh with an exactly matching name is returned, -1
            // if none.
            for (int i = 0; i < BaseModel.Meshes.Count; i++)
            {
                if (BaseModel.Meshes[i].Name == MeshName)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Hides the object from view
        /// </summary>
        public void HideObject()
        {
            bHidden = true;
        }

        /// <summary>
        /// Displays this object
        /// </summary>
        public void ShowObject()
        {
            bHidden = false;
        }

        /// <summary>
        /// Applies a texture to the entire object
        /// </summary>
        /// <param name="Tex">The texture to apply</param>
        public void TextureObject(Texture2D Tex)
        {
            ObjectTexture = Tex;
        }

        public void ResetUV()
        {
        }

        /// <summary>
        /// Attaches a camera object to this object. This method causes this object to be drawn
        /// through the view of this camera object upon the next call of DrawObject();
        /// </summary>
        /// <param name="cam">An initialized camera object</param>
        public void AttachCamera(HS_Camera cam)
        {
            AttachCamera(cam, false);
        }

        public void AttachCamera(HS_Camera cam, bool OverrideCameraList)
        {
            if (AttachedCameras == null)
            {
                AttachedCameras = new List<HS_Camera>();
            }

            if (OverrideCameraList)
            {
                // With more than one camera the list is cut back to just this camera; with one it
                // is replaced, with none it is added, so an override always leaves exactly one.
                if (AttachedCameras.Count > 1)
                {
                    AttachedCameras.Clear();
                    AttachedCameras.Add(cam);
                }
                else
                {
                    if (AttachedCameras.Count > 0)
                    {
                        AttachedCameras[0] = cam;
                    }
                    else
                    {
                        AttachedCameras.Add(cam);
                    }
                }
            }
            else
            {
                // No duplicate check, so attaching the same camera twice draws the object twice
                // through it.
                AttachedCameras.Add(cam);
            }
        }

        /// <summary>
        /// Inverts the normals on a model
        /// </summary>
        public void InvertNormals()
        {
        }

        /// <summary>
        /// Draws a primitive shape
        /// </summary>
        void DrawPrimitive()
        {
            // Iterate through all attached cameras
            for (int i = 0; i < AttachedCameras.Count; i++)
            {
                // Check for a texture
                if (ObjectTexture != null)
                {
                    GenericEffect.Texture = ObjectTexture;
                    GenericEffect.TextureEnabled = true;
                }

                // Check for blend overides
                if (OverrideBlend)
                {
                        GenericEffect.GraphicsDevice.BlendState = OverrideBlendState;
                        GenericEffect.GraphicsDevice.DepthStencilState =
                            BlendOverrideSettings.DepthBufferWriteEnable ? DepthStencilState.Default : DepthStencilState.DepthRead;
                    
                }
                else
                {
                    GenericEffect.GraphicsDevice.BlendState = DefaultBlendState;
                }

                // Set alpha level
                GenericEffect.Alpha = fAlpha;

                // Lighting
                if (bLight)
                {
                    // Default lighting is only switched on once; later frames keep the lights
                    // already set.
                    if (GenericEffect.LightingEnabled == false)
                    {
                        GenericEffect.EnableDefaultLighting();
                    }
                    GenericEffect.PreferPerPixelLighting = true;
                }

                // Setup effect data
                GenericEffect.World = Matrix.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z) *
                                              Matrix.CreateScale(fScale) *
                                              Matrix.CreateTranslation(Position);
                GenericEffect.Projection = AttachedCameras[i].CameraProjectionMatrix;
                GenericEffect.View = AttachedCameras[i].CameraViewMatrix;

                switch (HS_PrimitiveType)
                {
                    case HS_PRIMITIVE_TYPE.PT_QUAD:
                        foreach (EffectPass pass in GenericEffect.CurrentTechnique.Passes)
                        {
                            pass.Apply();
                            ActiveGfxDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, QuadObj.Vertices, 0, 4, QuadObj.Indexes, 0, 2);
                            // The reverse quad is built facing Forward with the opposite flag, so
                            // drawing both in the same pass shows the quad from either side; each
                            // call draws 4 vertices as 2 triangles.
                            ActiveGfxDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, QuadObjReverse.Vertices, 0, 4, QuadObjReverse.Indexes, 0, 2);
                        }
                        break;
                    case HS_PRIMITIVE_TYPE.PT_RAMP:
                        foreach (EffectPass pass in GenericEffect.CurrentTechnique.Passes)
                        {
                            pass.Apply();
                            ActiveGfxDevice.SetVertexBuffer(RampObj.ShapeBuffer);
                            ActiveGfxDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, RampObj.ShapeTriangles);
                        }
                        break;
                    case HS_PRIMITIVE_TYPE.PT_CUBE:
                        foreach (EffectPass pass in GenericEffect.CurrentTechnique.Passes)
                        {
                            pass.Apply();
                            ActiveGfxDevice.SetVertexBuffer(CubeObj.ShapeBuffer);
                            ActiveGfxDevice.DrawPrimitives(PrimitiveType.TriangleList, 0, CubeObj.ShapeTriangles);
                        }
                        break;
                }

                // The device blend state is reset after each camera pass when an override is
                // active, so later draws start from the default.
                if (OverrideBlend)
                {
                    GenericEffect.GraphicsDevice.BlendState = DefaultBlendState;
                    GenericEffect.GraphicsDevice.DepthStencilState = DepthStencilState.Default;
                }
            }
        }

        /// <summary>
        /// Draws the object to the screen
        /// </summary>
        public void DrawObject()
        {
            // First, check if the visibility (and that a camera is attached)
            if (bHidden == true || AttachedCameras == null)
            {
                return;
            }

            // Check if the object is a primitive
            if (IsPrimitive == true)
            {
                // Primitives never use BaseModel, so they return before the bone transforms are
                // read.
                DrawPrimitive();
                return;
            }

            // Necessary for moving meshes
            Matrix[] transforms = new Matrix[BaseModel.Bones.Count];
            // Absolute transforms combine each bone with its parents, so meshes on child bones
            // land in the right place.
            BaseModel.CopyAbsoluteBoneTransformsTo(transforms);

            // Mesh information
            int CurrentMesh = -1;
            bool CustomShaderParams = false;

            // Iterate through all attached cameras
            for (int i = 0; i < AttachedCameras.Count; i++)
            {
                // Iterate through each mesh in the model
                foreach (ModelMesh mesh in BaseModel.Meshes)
                {
                    CurrentMesh = -1;
                    CustomShaderParams = false;

                    // Iternal reference for integrated mesh data!
                    if (MeshCustomData != null)
                    {
                        // Discover the mesh reference
                        for (int o = 0; o < MeshCustomData.Count; o++)
                        {
                            if (MeshCustomData[o].MeshName == mesh.Name)
                            {
                                CurrentMesh = o;
                                break;
                            }
                        }
                    }

                    // Parse shader parameters
                    if (MeshShaderParameters != null)
                    {
                        if (MeshShaderParameters.ContainsKey(mesh.Name))
                        {
                            CustomShaderParams = true;
                        }
                    }

                    // Iterate through each effect in the mesh
                    Effect ActiveMeshEffect = null;
                    for (int a = 0; a < mesh.Effects.Count; a++)
                    {
                        // Pass the basic effect to our function
                        ActiveMeshEffect = mesh.Effects[a];

                        // If the effect is a basic effect, set the properties of this object since we can work with
                        // BasicEffect objects
                        if (ActiveMeshEffect.GetType() == typeof(BasicEffect))
                        {
                            // Handle the situation where we are using a basic effect
                            BasicEffect TempBasicEffect = (BasicEffect)ActiveMeshEffect;
                            SetCommonEffectData(ref TempBasicEffect, AttachedCameras[i]);
                            // Bone transform comes first so each mesh keeps its place inside the
                            // model, then the object rotation, scale and translation are applied
                            // in that order; swapping scale and translation would scale the
                            // position offset too.
                            TempBasicEffect.World = transforms[mesh.ParentBone.Index] * Matrix.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z) *
                                   Matrix.CreateScale(fScale) *
                                   Matrix.CreateTranslation(Position);
                            SetCustomTextureEffectData(ref TempBasicEffect, CurrentMesh);
                        }
                        else
                        {
                            // Set generic stuff that all effects should aim to implement
                            // World position of the object naturally must be updated every tick
                            Matrix TempMat = transforms[mesh.ParentBone.Index] * Matrix.CreateFromYawPitchRoll(Rotation.Y, Rotation.X, Rotation.Z) *
                                   Matrix.CreateScale(fScale) *
                                   Matrix.CreateTranslation(Position);
                            SetCommonEffectData(ref ActiveMeshEffect, AttachedCameras[i], TempMat);

                            // Set custom texture data
                            if (CurrentMesh != -1)
                            {
                                SetCustomTextureEffectData(ref ActiveMeshEffect, CurrentMesh);
                            }
                            // Set custom shader parameters
                            if (CustomShaderParams == true)
                            {
                                // Keys are copied to an array before the loop, so setting values
                                // cannot disturb the dictionary while it is being walked.
                                foreach (string MyKey in MeshShaderParameters[mesh.Name].Keys.ToArray<string>())
                                {
                                    // Parameters missing from the shader are skipped, so one
                                    // stored parameter set can serve meshes whose effects differ.
                                    if (ActiveMeshEffect.Parameters[MyKey] != null)
                                    {
                                        ActiveMeshEffect.Parameters[MyKey].SetValue(MeshShaderParameters[mesh.Name][MyKey]);
                                    }
                                }
                            }
                        }
                    }
                    // Draw dragons bones... I mean mesh
                    mesh.Draw();
                }
            }
        }

        /// <summary>
        /// Sets basic 3d projection and alpha blend settings
        /// </summary>
        /// <param name="effect">An effect object</param>
        /// <param name="camera">The active camera</param>
        private void SetCommonEffectData(ref Effect effect, HS_Camera camera, Matrix WorldMat)
        {
            // BasicEffect is skipped here because it exposes no semantic parameters; its matrices
            // are set through the BasicEffect overload instead.
            if (effect.GetType() == typeof(BasicEffect))
            {
                return;
            }

            if (effect.Parameters.GetParameterBySemantic("WORLD") != null)
            {
                effect.Parameters.GetParameterBySemantic("WORLD").SetValue(WorldMat);
            }
            if (effect.Parameters.GetParameterBySemantic("WorldInverseTranspose") != null)
            {
                // The inverse transpose of the world matrix keeps normals perpendicular to
                // surfaces when the world matrix holds non-uniform scale; only a uniform scale is
                // set here, so the result matches the rotation part scaled by 1/fScale.
                effect.Parameters.GetParameterBySemantic("WorldInverseTranspose").SetValue(Matrix.Invert(Matrix.Transpose(WorldMat)));
            }
            if (effect.Parameters.GetParameterBySemantic("PROJECTION") != null)
            {
                effect.Parameters.GetParameterBySemantic("PROJECTION").SetValue(camera.CameraProjectionMatrix);
            }
            if (effect.Parameters.GetParameterBySemantic("VIEW") != null)
            {
                effect.Parameters.GetParameterBySemantic("VIEW").SetValue(camera.CameraViewMatrix);
            }
            if (effect.Parameters.GetParameterBySemantic("VIEWINVERSE") != null)
            {
                effect.Parameters.GetParameterBySemantic("VIEWINVERSE").SetValue(Matrix.Invert(camera.CameraViewMatrix));
            }
            if (effect.Parameters.GetParameterBySemantic("EYEPOS") != null)
            {
                // The eye position is padded with W = 0, so a shader reading it as a 4-vector gets
                // the camera point in X, Y and Z with a zero fourth term.
                Vector4 EyePosition = new Vector4(camera.CameraPosition.X, camera.CameraPosition.Y, camera.CameraPosition.Z, 0.0f);
                effect.Parameters.GetParameterBySemantic("EYEPOS").SetValue(EyePosition);
            }

            if (effect.Parameters.GetParameterBySemantic("WORLDVIEWPROJECTION") != null)
            {
                // XNA matrices are row-vector, so world times view times projection is the order
                // that takes a vertex from model space to clip space.
                Matrix TempMatrix = Matrix.Multiply(Matrix.Multiply(WorldMat, camera.CameraViewMatrix), camera.CameraProjectionMatrix);
                effect.Parameters.GetParameterBySemantic("WORLDVIEWPROJECTION").SetValue(TempMatrix);
            }
            if (effect.Parameters.GetParameterBySemantic("WORLDVIEW") != null)
            {
                Matrix TempMatrix = Matrix.Multiply(WorldMat, camera.CameraViewMatrix);
                effect.Parameters.GetParameterBySemantic("WORLDVIEW").SetValue(TempMatrix);
            }
            if (effect.Parameters["gLamp0Pos"] != null)
            {
                effect.Parameters["gLamp0Pos"].SetValue(camera.CameraPosition);
            }
        }

        /// <summary>
        /// Sets basic 3d projection and alpha blend settings
        /// </summary>
        /// <param name="effect">An effect object</param>
        /// <param name="camera">The active camera</param>
        private void SetCommonEffectData(ref BasicEffect effect, HS_Camera camera)
        {
            effect.PreferPerPixelLighting = true;
            // Default lighting is enabled first and then its lights are overwritten, so the final
            // setup is two side lights, with the left one (0.5) brighter than the right (0.3), and
            // the third light off.
            effect.EnableDefaultLighting();
            effect.EmissiveColor = Vector3.Zero;
            effect.DirectionalLight0.Enabled = true;
            effect.DirectionalLight1.Enabled = true;
            effect.DirectionalLight2.Enabled = false;
            effect.VertexColorEnabled = false;
            effect.SpecularPower = 100.0f;
            effect.Projection = camera.CameraProjectionMatrix;
            effect.View = camera.CameraViewMatrix;

            effect.DirectionalLight0.Enabled = true;
            effect.DirectionalLight0.Direction = new Vector3(-3, 0, -1);
            effect.DirectionalLight0.DiffuseColor = new Vector3(0.5f, 0.5f, 0.5f);

            effect.DirectionalLight1.Enabled = true;
            effect.DirectionalLight1.Direction = new Vector3(3, 0, -1);
            effect.DirectionalLight1.DiffuseColor = new Vector3(0.3f, 0.3f, 0.3f);
        }

        /// <summary>
        /// Checks if custom texture data exists and if so, loads it. Use this as a mesh is updated.
        /// </summary>
        /// <param name="effect">An effect object</param>
        private void SetCustomTextureEffectData(ref BasicEffect effect, int CustomMeshDataID)
        {
            // With custom mesh data, texturing is enabled even if that entry has no texture, in
            // which case the effect keeps whatever texture it already had.
            if (CustomMeshDataID != -1)
            {
                if (MeshCustomData[CustomMeshDataID].MeshTex != null)
                {
                    effect.Texture = MeshCustomData[CustomMeshDataID].MeshTex;
                }
                effect.TextureEnabled = true;
            }
            else
            {
                // Without mesh data the object texture is used, and texturing is left untouched
                // when there is none.
                if (ObjectTexture != null)
                {
                    effect.Texture = ObjectTexture;
                    effect.TextureEnabled = true;
                }
            }
        }

        /// <summary>
        /// Checks if custom texture data exists and if so, loads it. Use this as a mesh is updated.
        /// </summary>
        /// <param name="effect">An effect object</param>
        private void SetCustomTextureEffectData(ref Effect effect, int CustomMeshDataID)
        {
            if (CustomMeshDataID != -1)
            {
                if (MeshCustomData[CustomMeshDataID].MeshTex != null)
                {
                    // gColorTexture takes priority; TextureMap is set only when the effect has no
                    // gColorTexture.
                    if (effect.Parameters["gColorTexture"] != null)
                    {
                        effect.Parameters["gColorTexture"].SetValue(MeshCustomData[CustomMeshDataID].MeshTex);
                    }
                    else
                    {
                        if (effect.Parameters["TextureMap"] != null)
                        {
                            effect.Parameters["TextureMap"].SetValue(MeshCustomData[CustomMeshDataID].MeshTex);
                        }
                    }

                    if (effect.Parameters["gEnvTexture"] != null)
                    {
                        effect.Parameters["gEnvTexture"].SetValue(MeshCustomData[CustomMeshDataID].MeshTex);
                    }

                    // The relief texture is only applied to meshes that also have their own custom
                    // texture.
                    if (NormalTextureHack != null)
                    {
                        if (effect.Parameters["gReliefTexture"] != null)
                        {
                            effect.Parameters["gReliefTexture"].SetValue(NormalTextureHack);
                        }                       
                    }
                }
            }
            else
            {
                if (ObjectTexture != null)
                {
                    if (effect.Parameters["gColorTexture"] != null)
                    {
                        effect.Parameters["gColorTexture"].SetValue(ObjectTexture);
                    }
                    else
                    {
                        if (effect.Parameters["TextureMap"] != null)
                        {
                            effect.Parameters["TextureMap"].SetValue(ObjectTexture);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Positions this object at (x,y,z)
        /// </summary>
        /// <param name="fX">X coordinate</param>
        /// <param name="fY">Y coordinate</param>
        /// <param name="fZ">Z coordinate</param>
        public void PositionObject(float fX, float fY, float fZ)
        {
            // Update vector objects
            Position.X = fX;
            Position.Y = fY;
            Position.Z = fZ;


            if (IsPrimitive == true)
            {
                switch (HS_PrimitiveType)
                {
                    case HS_PRIMITIVE_TYPE.PT_QUAD:
                        // Only the quad origin follows the position; cube and ramp rely on the
                        // world matrix translation alone.
                        QuadObj.Origin = new Vector3(fX, fY, fZ);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Cube model data
    /// </summary>
    public static class HS_Cube_Data
    {
        /// <summary>
        /// All non-indexed primitives should take cubes from this bank.
        /// </summary>
        public static VertexBuffer ShapeBuffer;
        public static void InitShapeBuffer(GraphicsDevice GfxDev, int length)
        {
            // The buffer holds VertexPositionNormalTexture, matching the 32-byte position, normal,
            // texture layout used by the shapes; length is counted in vertices.
            ShapeBuffer = new VertexBuffer(GfxDev, typeof(VertexPositionNormalTexture), length, BufferUsage.None);
            // Init is set only after the buffer exists, so a true value means ShapeBuffer is ready
            // to use.
            Init = true;
        }

        /// <summary>
        /// If true, this class was initialized.
        /// </summary>
        public static bool Init = false;
    }
}
