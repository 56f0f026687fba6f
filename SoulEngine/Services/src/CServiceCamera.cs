/*
 * Holds process-wide camera state: a projection, a base view set by game code, and a real view.
 * Each Update rebuilds the real view from the base view and then lets the active shake alter it.
 * GetViewMatrix returns that shaken view as of the last Update or Start. Start copies the base
 * view across and drops any shake.
 */
using Microsoft.Xna.Framework;
using SoulEngine.Core;

namespace SoulEngine.Services
{
    public class CServiceCamera
    {
        private Matrix m_CameraProjectionMatrix;
        private Matrix m_CameraViewMatrix;
        private Matrix m_RealViewMatrix;
        /// <summary>
        /// At most one shake runs at a time; StartQuake replaces any current one.
        /// </summary>
        private CQuakeCamera m_CurrentQuake = null;

        //Singleton
        private static readonly CServiceCamera m_Instance = new CServiceCamera();

        public static CServiceCamera GetInstance()
        {
            return m_Instance;
        }

        public Matrix GetCameraProjectionMatrix()
        {
            return m_CameraProjectionMatrix;
        }

        public void SetCameraProjectionMatrix(Matrix a_ProjectionMatrix)
        {
            m_CameraProjectionMatrix = a_ProjectionMatrix;
        }

        public Matrix GetCameraViewMatrix()
        {
            return m_CameraViewMatrix;
        }

        public void SetCameraViewMatrix(Matrix a_ViewMatrix)
        {
            m_CameraViewMatrix = a_ViewMatrix;
        }

        public Matrix GetViewMatrix()
        {
            return m_RealViewMatrix;
        }

        public Vector3 GetCameraPosition()
        {
            return m_CameraViewMatrix.Translation;
        }

        /// <summary>
        /// Writes the translation part of the view matrix directly; nothing else in the matrix
        /// changes.
        /// </summary>
        public void SetCameraPosition(Vector3 a_v3Pos)
        {
            m_CameraViewMatrix.Translation = a_v3Pos;
        }

        public void StartQuake(CQuakeCamera a_Quake)
        {
            m_CurrentQuake = a_Quake;
        }

        public void Start()
        {
            m_RealViewMatrix = m_CameraViewMatrix;
            m_CurrentQuake = null;
        }

        public void Update(CTimeManager a_Time)
        {
            m_RealViewMatrix = m_CameraViewMatrix;

            // The shake is advanced with real delta time and cleared once it reports completion;
            // the base view is never modified.
            if (m_CurrentQuake != null && m_CurrentQuake.UpdateQuakeCamera(a_Time.m_fRealDeltaTime, ref m_RealViewMatrix))
            {
                m_CurrentQuake = null;
            }
        }

        public bool IsInFrustrum(BoundingSphere a_BoundingSphere)
        {
            // Culling uses the base view, so a running shake does not change what counts as
            // visible.
            BoundingFrustum Frustum = new BoundingFrustum(m_CameraViewMatrix * m_CameraProjectionMatrix);

            // Full containment and partial intersection both count; only disjoint spheres are outside.
            return (Frustum.Contains(a_BoundingSphere) != ContainmentType.Disjoint);
        }
    }
}
