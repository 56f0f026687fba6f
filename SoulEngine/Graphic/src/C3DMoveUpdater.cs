/*
 * Moves a scene node away from the matrix it had when the move started, toward a set translation
 * and three rotation angles, as a time value runs over [0, m_fTotalTime]. The setters configure
 * the move and StartMove captures the node and its starting matrix. UpdateMove is then called once
 * per frame with the elapsed time and writes the new matrix back to the node. StopMove can restore
 * the start matrix and always releases the node. The move type decides whether time wraps, stops
 * or reverses at either end, and UpdateMove returns true when a move has finished.
 */
using Microsoft.Xna.Framework;
using SoulEngine.Core;
using SoulEngine.Tools;

namespace SoulEngine.Graphic
{
    public class C3DMoveUpdater
    {
        /// <summary>
        /// Duration of one pass. UpdateMove divides by it, so it must not be zero.
        /// </summary>
        protected float m_fTotalTime = 1.0f;
        protected Vector3 m_v3Translation = Vector3.Zero;
        protected Vector3 m_v3RotationPoint = Vector3.Zero;
        /// <summary>
        /// Angles, in radians as Quaternion.CreateFromAxisAngle takes them, reached at the end of a
        /// pass about the start matrix's Forward, Right and Up axes.
        /// </summary>
        protected float m_fAtRotation;
        protected float m_fRightRotation;
        protected float  m_fUpRotation;
        protected EMoveType m_eMoveType = EMoveType.Loop_Back_Forth;
        /// <summary>
        /// The time StartMove resets the clock to, so a move can begin part way through a pass.
        /// </summary>
        protected float m_fStartTime;

        protected CSceneNode m_SceneNode;
        protected Matrix m_StartMatrix = new Matrix();
        protected float m_fCurrentTime;
        /// <summary>
        /// True while time runs backward, during the return leg of the back-and-forth types.
        /// </summary>
        protected bool m_bReverse;

        protected bool m_bSmoothMove = true;

        public void SetTotalTime(float a_fTime)
        {
            m_fTotalTime = a_fTime;
        }

        public void SetTranslation(Vector3 a_v3Vector)
        {
            m_v3Translation = a_v3Vector;
        }

        public void SetRotationPoint(Vector3 a_v3Vector)
        {
            m_v3RotationPoint = a_v3Vector;
        }

        public void SetAtRotation(float a_fTime)
        {
            m_fAtRotation = a_fTime;
        }

        public void SetRightRotation(float a_fTime)
        {
            m_fRightRotation = a_fTime;
        }

        public void SetUpRotation(float a_fTime)
        {
            m_fUpRotation = a_fTime;
        }

        public void SetMoveType(EMoveType a_eMoveType)
        {
            m_eMoveType = a_eMoveType;
        }

        public void SetStartTime(float a_fTime)
        {
            m_fStartTime = a_fTime;
        }

        /// <summary>
        /// Must be called before UpdateMove. It resets the clock and the direction, so calling it
        /// again restarts the move from the node's current matrix.
        /// </summary>
        public void StartMove(CSceneNode a_SceneNode)
        {
            m_SceneNode = a_SceneNode;
            m_StartMatrix = m_SceneNode.GetMatrix();
            m_fCurrentTime = m_fStartTime;
            m_bReverse = false;
        }

        public void SetSmoothMove(bool a_bSmoothMove)
        {
            m_bSmoothMove = a_bSmoothMove;
        }

        /// <summary>
        /// Moves the clock forward or back by a_fdt, applies the end rule for the move type, then
        /// builds the matrix from the eased ratio. Returns true only when a Single or Back_Forth
        /// move reaches its final end.
        /// </summary>
        public bool UpdateMove(float a_fdt)
        {
            bool bEnded = false;
            //Initialization
            if (!m_bReverse)
            {
                m_fCurrentTime += a_fdt;
            }
            else
            {
                m_fCurrentTime -= a_fdt;
            }

            //Ends    
            if (m_fCurrentTime >= m_fTotalTime)
            {
                if (m_eMoveType == EMoveType.Loop)
                {
                    // Wraps the overshoot: with total 1, time 1.2 becomes 0.2.
                    m_fCurrentTime -= m_fTotalTime;
                }
                else if (m_eMoveType == EMoveType.Single)
                {
                    m_fCurrentTime = m_fTotalTime;
                    bEnded = true;
                }
                else
                {
                    // Every type other than Loop and Single bounces here. With total 1, time 1.2
                    // reflects to 0.8 and the clock starts running backward; the clamp covers a
                    // step longer than a whole pass.
                    m_fCurrentTime = m_fTotalTime - (m_fCurrentTime - m_fTotalTime);
                    if (m_fCurrentTime < 0.0f)
                    {
                        m_fCurrentTime = 0.0f;
                    }
                    m_bReverse = true;
                }
            }
            else if (m_fCurrentTime <= 0.0f)
            {
                if (m_eMoveType == EMoveType.Loop)
                {
                    m_fCurrentTime += m_fTotalTime;
                }
                else if (m_eMoveType == EMoveType.Single || m_eMoveType == EMoveType.Back_Forth)
                {
                    // Back_Forth ends when it returns to the start, while Loop_Back_Forth and the
                    // other types fall through and bounce forward again.
                    m_fCurrentTime = 0.0f;
                    bEnded = true;
                }
                else
                {
                    m_fCurrentTime = -m_fCurrentTime;
                    if (m_fCurrentTime > m_fTotalTime)
                    {
                        m_fCurrentTime = m_fTotalTime;
                    }
                    m_bReverse = false;
                }
            }

            //Matrix creation
            float fRatio = m_fCurrentTime / m_fTotalTime;
            // MT_SINUS sways back and forth like Loop_Back_Forth, always smoothed.
            if (m_bSmoothMove || m_eMoveType == EMoveType.MT_SINUS)
            {
                //Interval [0,1] -> 3x2 - 2x3 -> [0,1]
                fRatio = 6 * (0.5f * fRatio * fRatio - fRatio * fRatio * fRatio / 3f);
            }

            // Translation and angles scale linearly with the ratio; with smoothing, a quarter pass
            // gives 3*0.0625 - 2*0.015625 = 0.15625 of the full move.
            Vector3 v3Translation = m_v3Translation * fRatio;
            float fAtRotation = m_fAtRotation * fRatio;
            float fRightRotation = m_fRightRotation * fRatio;
            float fUpRotation = m_fUpRotation * fRatio;

            Matrix NewMatrix = m_StartMatrix;
            // Each rotation uses an axis of the start matrix, not of the already rotated result.
            Quaternion Q = Quaternion.CreateFromAxisAngle(m_StartMatrix.Forward, fAtRotation);
            NewMatrix = NewMatrix * Matrix.CreateFromQuaternion(Q);
            Q = Quaternion.CreateFromAxisAngle(m_StartMatrix.Right, fRightRotation);
            NewMatrix = NewMatrix * Matrix.CreateFromQuaternion(Q);
            Q = Quaternion.CreateFromAxisAngle(m_StartMatrix.Up, fUpRotation);
            NewMatrix = NewMatrix * Matrix.CreateFromQuaternion(Q);
            // The translation is rebuilt from the start position, replacing whatever the rotation
            // products left in it.
            NewMatrix.Translation = m_StartMatrix.Translation + v3Translation;
           
            Vector3 Offset = Vector3.Zero;
            // Expresses the rotation point in the node's new axes; Forward is -Z, hence the
            // negated Z. Subtracting the difference from the raw point shifts the node so that it
            // turns about that point. With identity start axes and zero angles the shift is zero.
            Offset += m_v3RotationPoint.X * NewMatrix.Right;
            Offset += m_v3RotationPoint.Y * NewMatrix.Up;
            Offset += -m_v3RotationPoint.Z * NewMatrix.Forward;
            NewMatrix.Translation -= (Offset - m_v3RotationPoint);

            m_SceneNode.SetMatrix(NewMatrix);

            return bEnded;
        }

        /// <summary>
        /// With a_bReset the node snaps back to its start matrix. In both cases the node is
        /// released, so UpdateMove needs a new StartMove afterward.
        /// </summary>
        public void StopMove(bool a_bReset)
        {
            if (a_bReset)
            {
                m_SceneNode.SetMatrix(m_StartMatrix);
            }
            m_SceneNode = null;
        }
    }
}
