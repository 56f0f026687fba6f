/*
 * Computes contact data for a pair of 2D shapes. SetForms stores the pair, then
 * ComputeCollisionParameters takes a parameter object from the CServiceCollision pool and fills in
 * an interpenetration depth and a normal, chosen by the runtime types of both shapes. Round–round,
 * round–line, line–round, round–frustum and rectangle–round pairs are computed. For round–round
 * and line–round pairs, a negative depth means the shapes are apart. For rectangle–round,
 * parameters given earlier through SetParameters are returned instead of being computed.
 */
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CCollision2D : ICollision
    {
        protected AShape m_ShapeFirst;
        protected AShape m_ShapeSecond;
        protected float m_fInterpenetration;

        /// <summary>
        /// A precomputed result that the rectangle–round case uses in place of its own computation;
        /// null means compute.
        /// </summary>
        protected CCollisionParameters m_Parameters;

        public IForm GetFormFirst()
        {
            return m_ShapeFirst;
        }

        public IForm GetFormSecond()
        {
            return m_ShapeSecond;
        }

        public void SetForms(IForm a_FormFirst, IForm a_FormSecond)
        {
            m_ShapeFirst = (AShape)a_FormFirst;
            m_ShapeSecond = (AShape)a_FormSecond;
        }

        public void SetParameters(CCollisionParameters a_Parameters)
        {
            m_Parameters = a_Parameters;
        }

        /// <summary>
        /// The out value is the pooled object, except in the rectangle–round case with m_Parameters
        /// set, where that object is returned instead.
        /// </summary>
        public void ComputeCollisionParameters(out CCollisionParameters a_CollisionParameters)
        {
            // Obtained from the collision service's pool rather than allocated here.
            CCollisionParameters2D Parameters = CServiceCollision.GetInstance().GetCollisionParameterFromPool();

            if (m_ShapeFirst is CRound)
            {
                CRound Round = (CRound)m_ShapeFirst;

                if (m_ShapeSecond is CRound)
                {
                    CRound RoundSecond = (CRound)m_ShapeSecond;
                    // The difference points from the second circle to the first, so the normalized
                    // normal pushes the first circle away. Example: centers (0,0) and (6,0), radii
                    // 4 and 3 give a difference of (-6,0), a depth of 4+3-6 = 1 and a normal of
                    // (-1,0).
                    Vector2 v2Difference = Round.GetPosition() - RoundSecond.GetPosition();
                    Parameters.m_fInterpenetration = (Round.GetRadius() + RoundSecond.GetRadius() - v2Difference.Length());
                    v2Difference.Normalize();
                    Parameters.m_v2Normal = v2Difference;
                }

                if (m_ShapeSecond is CLine)
                {
                    CLine Line = (CLine)m_ShapeSecond;
                    ComputeCollisionParametersLineRound(Parameters, Line, Round);
                }

                if (m_ShapeSecond is CFrustrum2D)
                {
                    CFrustrum2D Frustrum = (CFrustrum2D)m_ShapeSecond;

                    // Each bound moves inward by the radius, so the test asks whether the whole
                    // circle, not just its center, lies inside the frustum rectangle.
                    float RaduisX2 = Round.GetRadius() * 1.0f;
                    float fXMin = Frustrum.GetXMin() + RaduisX2;
                    float fYMin = Frustrum.GetYMin() + RaduisX2;
                    float fXMax = Frustrum.GetXMax() - RaduisX2;
                    float fYMax = Frustrum.GetYMax() - RaduisX2;

                    Vector2 v2Translation = Vector2.Zero;

                    // Each axis on which the center leaves the shrunk box adds the distance needed
                    // to bring it back inside. Example: frustum XMax 100, radius 10 and center X
                    // 95 give fXMax 90, a translation of (-5,0), a depth of 5 and a normal of
                    // (-1,0).
                    if (Round.GetPosition().X > fXMax)
                    {
                        v2Translation -= (Vector2.UnitX * (Round.GetPosition().X - fXMax));
                    }
                    if (Round.GetPosition().Y > fYMax)
                    {
                        v2Translation -= (Vector2.UnitY * (Round.GetPosition().Y - fYMax));
                    }
                    if (Round.GetPosition().X < fXMin)
                    {
                        v2Translation -= (Vector2.UnitX * (Round.GetPosition().X - fXMin));
                    }
                    if (Round.GetPosition().Y < fYMin)
                    {
                        v2Translation -= (Vector2.UnitY * (Round.GetPosition().Y - fYMin));
                    }

                    // The depth is the length of the combined push, so a circle past a corner gets
                    // a diagonal normal.
                    Parameters.m_fInterpenetration = v2Translation.Length();
                    Parameters.m_v2Normal = v2Translation;
                    Parameters.m_v2Normal.Normalize();
                }
            }

            else if (m_ShapeFirst is CLine)
            {
                CLine Line = (CLine)m_ShapeFirst;

                if (m_ShapeSecond is CRound)
                {
                    CRound Round = (CRound)m_ShapeSecond;
                    ComputeCollisionParametersLineRound(Parameters, Line, Round);
                }
                if (m_ShapeSecond is CLine)
                {
                    CLine LineSecond = (CLine)m_ShapeSecond;
                }
                if (m_ShapeSecond is CFrustrum2D)
                {
                    CFrustrum2D Frustrum = (CFrustrum2D)m_ShapeSecond;
                }
            }

            else if (m_ShapeFirst is CFrustrum2D)
            {
                if (m_ShapeSecond is CRound)
                {
                }
                if (m_ShapeSecond is CLine)
                {
                }
            }

            else if (m_ShapeFirst is CRectangle)
            {
                CRectangle Rectangle = (CRectangle)m_ShapeFirst;

                if (m_ShapeSecond is CRectangle)
                {
                    CRectangle Rectangle2 = (CRectangle)m_ShapeSecond;
                }
                if (m_ShapeSecond is CRound)
                {
                    CRound Round = (CRound)m_ShapeSecond;

                    // A result supplied through SetParameters takes precedence over computing one.
                    if (m_Parameters != null)
                    {
                        Parameters = (CCollisionParameters2D)m_Parameters;
                    }
                    else
                    {
                        float RoundRayon = Round.GetRadius();
                        float RectangleHeight = Rectangle.GetHeight() * 0.5f;
                        float RectangleWidth = Rectangle.GetWidth() * 0.5f;
                        Vector2 RectanglePosition = Rectangle.GetPosition();

                        // The rectangle's bounds grow by the circle's radius on every side, so the
                        // circle counts as overlapping only if its center lies inside this larger
                        // box with square corners.
                        float fXMin = RectanglePosition.X - RectangleWidth - RoundRayon;
                        float fYMin = RectanglePosition.Y - RectangleHeight - RoundRayon;
                        float fXMax = RectanglePosition.X + RectangleWidth + RoundRayon;
                        float fYMax = RectanglePosition.Y + RectangleHeight + RoundRayon;

                        Vector2 v2Translation = Vector2.Zero;

                        // The comparisons are strict, so a center exactly on the grown edge leaves
                        // the translation at zero. Inside the box, each axis picks the nearer edge
                        // and pushes toward it.
                        if (Round.GetPosition().X < fXMax && Round.GetPosition().X > fXMin && Round.GetPosition().Y < fYMax && Round.GetPosition().Y > fYMin)
                        {
                            float fTest = fXMax - Round.GetPosition().X;
                            float fTest2 = Round.GetPosition().X - fXMin;

                            if (fTest < fTest2)
                            {
                                v2Translation += Vector2.UnitX * fTest;
                            }
                            else
                            {
                                v2Translation -= Vector2.UnitX * fTest2;
                            }

                            fTest = fYMax - Round.GetPosition().Y;
                            fTest2 = Round.GetPosition().Y - fYMin;

                            if (fTest < fTest2)
                            {
                                v2Translation += Vector2.UnitY * fTest;
                            }
                            else
                            {
                                v2Translation -= Vector2.UnitY * fTest2;
                            }
                        }


                        // Only the smaller nonzero push is kept, which gives the shortest way out;
                        // equal magnitudes keep both. Example: a rectangle at (0,0) sized 20 by 10
                        // with radius 2 grows to X -12..12 and Y -7..7. A center at (10,1) then
                        // gets +2 on X and +6 on Y, so Y is zeroed, giving a depth of 2 and a
                        // normal of (1,0).
                        if (System.Math.Abs(v2Translation.X) > System.Math.Abs(v2Translation.Y) && System.Math.Abs(v2Translation.Y) > 0)
                        {
                            v2Translation.X = 0;
                        }
                        else if (System.Math.Abs(v2Translation.Y) > System.Math.Abs(v2Translation.X) && System.Math.Abs(v2Translation.X) > 0)
                        {
                            v2Translation.Y = 0;
                        }

                        Parameters.m_fInterpenetration = v2Translation.Length();
                        Parameters.m_v2Normal = v2Translation;

                        // A center outside the grown box leaves a depth of 0 and a zero normal;
                        // this check avoids dividing by zero.
                        if (Parameters.m_fInterpenetration != 0.0f)
                        {
                            Parameters.m_v2Normal = Parameters.m_v2Normal / Parameters.m_fInterpenetration;
                        }
                    }
                }
            }

            a_CollisionParameters = Parameters;
        }

        /// <summary>
        /// Treats the line as infinite: the circle's center is projected onto the line through
        /// start and end, and the depth is the radius minus the distance to that foot point.
        /// </summary>
        private void ComputeCollisionParametersLineRound(CCollisionParameters2D a_CollisionParameters, CLine a_Line, CRound a_Round)
        {
            Vector2 v2 = a_Round.GetPosition() - a_Line.GetStart();
            Vector2 v3 = a_Line.GetEnd() - a_Line.GetStart();

            v3.Normalize();
            float fPointProject = Vector2.Dot(v2, v3);

            // Example: start (0,0), end (10,0), center (3,2) and radius 5 give a projection of 3,
            // a foot point of (3,0), a distance of 2 and a depth of 3.
            Vector2 v4 = v3 * fPointProject;
            v4 += a_Line.GetStart();

            Vector2 v5 = a_Round.GetPosition() - v4;

            a_CollisionParameters.m_fInterpenetration = a_Round.GetRadius() - v5.Length();
            // The normal comes from the line itself, not from the center's side, so it is the same
            // whichever side the circle is on.
            a_CollisionParameters.m_v2Normal = a_Line.GetNormal();
        }
    }
}
