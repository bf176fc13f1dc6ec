/*
 * Keeps a camera's position, look-at point, up vector, rotation angles and lens settings, and
 * turns them into XNA view and projection matrices. The setters only store values, so UpdateCamera
 * and UpdateProjection must be called afterwards to rebuild the matrices. InitCamera reads the
 * viewport's aspect ratio and then does both once.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace SyvoNia
{
    public class HS_Camera
    {
        public Matrix CameraProjectionMatrix;
        public Matrix CameraViewMatrix;

        public Vector3 CameraPosition = new Vector3(0.0f, 0.0f, 0.0f);
        public Vector3 CameraLookAt = new Vector3(0.0f, 0.0f, 0.0f);
        
        public Single fNearPlane = 1.0f;
        public Single fFarPlane = 10000.0f;
        public float fAspect;
        public float fFovDegrees = 45.0f;

        public float CameraLeftRightRot;
        public float CameraUpDownRot;
        public float CameraZRot;

        public Vector3 UpV;

        public void InitCamera(GraphicsDevice graphics_device)
        {
            fAspect = graphics_device.Viewport.AspectRatio;
            fNearPlane = 1.0f;
            fFarPlane = 10000.0f;

            UpV = new Vector3(0.0f, 1.0f, 0.0f);
            UpdateCamera();
            UpdateProjection();
        }

        public void PositionCamera(float fX, float fY, float fZ)
        {
            CameraPosition = new Vector3(fX, fY, fZ);
        }

        public void PointCamera(float fX, float fY, float fZ)
        {
            CameraLookAt = new Vector3(fX, fY, fZ);
        }

        public void SetCameraRotation(float x, float y, float z)
        {
            CameraLeftRightRot = x;
            CameraUpDownRot = y;
            CameraZRot = z;
        }

        public Vector3 GetCameraLook()
        {
            return CameraLookAt;
        }

        public Vector3 GetCameraPosition()
        {
            return CameraPosition;
        }

        public void SetUpVector(Vector3 up)
        {
            UpV = up;
        }

        public void UpdateCamera()
        {
            // CameraUpDownRot is passed as yaw (about the Y axis), CameraLeftRightRot as pitch and
            // CameraZRot as roll, all in radians. The look-at point and up vector are rotated
            // about the world origin, while the camera position is not rotated.
            Quaternion rot = Quaternion.CreateFromYawPitchRoll(CameraUpDownRot, CameraLeftRightRot, CameraZRot);

            Vector3 lookatVector = Vector3.Transform(CameraLookAt, rot);
            Vector3 upVector = Vector3.Transform(UpV, rot);
            
            CameraViewMatrix = Matrix.CreateLookAt(CameraPosition, lookatVector, upVector);
        }

        public void UpdateProjection()
        {
            // The field of view is stored in degrees and converted here, so the default of 45
            // becomes about 0.785 radians.
            CameraProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(fFovDegrees),
                                                                         fAspect, fNearPlane, fFarPlane);
        }
    }
}
