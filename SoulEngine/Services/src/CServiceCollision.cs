/*
 * Detects collisions between registered 2D forms and reports them to the owners of dynamic forms.
 * One shared instance keeps a static list and a dynamic list. Only dynamic forms are tested as the
 * first form: first against the other dynamic forms, then in a second pass against the static
 * forms. Each pass fills one collision list per dynamic form, matched to it by position, and then
 * calls every dynamic form's owner with that list and a flag naming the pass. The static
 * ComputeCollision overloads do the geometry for each pair of shape types and take reusable
 * objects from pools that FreeAllCollision refills before each pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace SoulEngine.Services
{
    public class CServiceCollision
    {
        /// <summary>
        /// Static forms are only ever the second form of a test and get no collision list of their
        /// own.
        /// </summary>
        private CFormList m_StaticList = new CFormList();

        private CFormList m_DynamicList = new CFormList();

        /// <summary>
        /// Entry i holds the collisions found for m_DynamicList[i] in the latest pass;
        /// RegisterFormDynamic grows this list and nothing here shrinks it.
        /// </summary>
        private List<CCollisionList> m_DynamicCollisionList = new List<CCollisionList>();

        /// <summary>
        /// Collision records ready for reuse; handed-out records come back only through
        /// FreeAllCollision, by way of the collision lists.
        /// </summary>
        private List<CCollision2D> m_FreeCollisionPool2D = new List<CCollision2D>();
        private List<CCollisionParameters2D> m_FreeCollisionParameterPool2D = new List<CCollisionParameters2D>();
        /// <summary>
        /// Parameter objects handed out since the last FreeAllCollision, which moves them all back
        /// to the free pool.
        /// </summary>
        private List<CCollisionParameters2D> m_UsedCollisionParameterPool2D = new List<CCollisionParameters2D>();
        

        /// <summary>
        /// This class IS A singleton.
        /// New only once !!
        /// </summary>
        private static readonly CServiceCollision m_Instance = new CServiceCollision();

        /// <summary>
        /// Check if form are collidable by the mask.
        /// </summary>
        /// <param name="a_Form1"></param>
        /// <param name="a_Form2"></param>
        private static bool CheckCollisionType(IForm a_Form1, IForm a_Form2)
        {
            // Both directions must match: each form's type bits must meet the other form's
            // collide-with mask. Example: A of type 1 with mask 2 and B of type 2 with mask 1 give
            // 1&1 and 2&2, both non-zero, so they are tested. If B's mask were 2, A's check gives
            // 1&2 = 0 and the pair is skipped. With the default masks of all bits set, any
            // non-zero type passes, while a type of 0 never collides.
            bool formAGOODType = (a_Form1.GetFormType() & a_Form2.GetFormcollideWithType()) != 0;
            bool formBGOODType = (a_Form2.GetFormType() & a_Form1.GetFormcollideWithType()) != 0;

            return formAGOODType && formBGOODType;
        }

        /// <summary>
        /// Manage collision between a form and all the other forms in the manager.
        /// Used by algorithm of collision.
        /// </summary>
        /// <param name="a_Form"></param>
        /// <param name="a_CollisionList">The list in which to report collisions</param>
        /// <param name="a_bDynamic">If true, test against the dynamic forms, otherwise against the static forms.</param>
        private void ComputeCollisionList(IForm a_Form, CCollisionList a_CollisionList, bool a_bDynamic)
        {
            // A sleeping form gets no tests, so its list stays empty for this pass.
            if (!a_Form.IsAwake())
            {
                return;
            }

            if (a_bDynamic == false)
            {
                // The dynamic form's own ComputeCollision is called, so its concrete type chooses
                // which pair overload runs; pairs it does not handle give null and are not added.
                foreach (var form in m_StaticList)
                {
                    if (form.IsAwake())
                    {
                        if (CheckCollisionType(a_Form, form))
                        {
                            ICollision pCollision = null;
                            a_Form.ComputeCollision(form, out pCollision);

                            if (pCollision != null)
                            {
                                a_CollisionList.Add(pCollision);
                            }
                        }
                    }
                }
            }
            else
            {
                foreach (var form in m_DynamicList)
                {
                    // The reference comparison skips the form itself. Every other pair is tested
                    // from both sides over the loop, so two colliding dynamic forms each get their
                    // own record in their own list.
                    if (form != a_Form &&
                        form.IsAwake())
                    {
                        if (CheckCollisionType(a_Form, form))
                        {
                            ICollision pCollision = null;
                            a_Form.ComputeCollision(form, out pCollision);

                            if (pCollision != null)
                            {
                                a_CollisionList.Add(pCollision);
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Loop over all registered forms and compute the forms with which they collide.
        /// </summary>
        public void ComputeAllCollision()
        {
            // Returns the previous call's records to the pools and empties every list before the
            // dynamic pass fills them again.
            FreeAllCollision();

            int index = 0;
            // The index advances for every form, asleep or not, so each form keeps writing into
            // the list at its own position.
            foreach (IForm far in m_DynamicList)
            {
                CCollisionList cList = m_DynamicCollisionList[index];
                ++index;

                //Collision of associated form ar
                if (far.IsAwake())
                {
                    ComputeCollisionList(far, cList, true);
                }
            }

            index = 0;
            // Every dynamic form's owner is called, including owners of sleeping forms with empty
            // lists; true marks the dynamic-versus-dynamic pass.
            while (index < m_DynamicList.Count)
            {
                // generate collision for each form
                m_DynamicList[index].GetOwner().ManageCollision(m_DynamicCollisionList[index], true);
                ++index;
            }

            index = 0;
            // Records from the dynamic pass go back to the pools here and may be handed out again
            // in the static pass, so owners should not keep them after ManageCollision returns.
            FreeAllCollision();
            foreach (IForm far in m_DynamicList)
            {
                CCollisionList cList = m_DynamicCollisionList[index];
                ++index;

                //Collision of associated form ar
                if (far.IsAwake())
                {
                    ComputeCollisionList(far, cList, false);
                }
            }

            index = 0;
            // false marks the pass against static forms; after ComputeAllCollision the lists keep
            // these static results until the next call.
            while (index < m_DynamicList.Count)
            {
                // generate collision for each form
                m_DynamicList[index].GetOwner().ManageCollision(m_DynamicCollisionList[index], false);
                ++index;
            }
        }

        /// <summary>
        /// Searches linearly by reference and returns the list at the form's position, which holds
        /// the latest pass's results, or null when the form is not in the dynamic list.
        /// </summary>
        public CCollisionList GetCollisionList(IForm a_Form)
        {
            for (int i = 0; i < m_DynamicList.Count; ++i)
            {
                if (m_DynamicList[i] == a_Form)
                {
                    return m_DynamicCollisionList[i];
                }
            }

            return null;
        }

        #region Collision section

        /// <summary>
        /// 2 round collide.
        /// </summary>
        /// <param name="a_RoundFirst"></param>
        /// <param name="a_RoundSecond"></param>
        public static ICollision ComputeCollision(CRound a_RoundFirst, CRound a_RoundSecond)
        {
            CCollision2D pCollision = null;

            // round position.
            Microsoft.Xna.Framework.Vector3 v3FirstPos = new Microsoft.Xna.Framework.Vector3(a_RoundFirst.GetPosition(), 0.0f);
            // Both circles sit at z = 0, so the sphere test is a plain circle overlap. Example:
            // centres (0,0) and (3,4) are 5 apart, so radii 3 and 3 overlap and radii 2 and 2 do
            // not.
            Microsoft.Xna.Framework.BoundingSphere BoundingSphereFirst = new Microsoft.Xna.Framework.BoundingSphere(v3FirstPos, a_RoundFirst.GetRadius());

            Microsoft.Xna.Framework.Vector3 v3SecondPos = new Microsoft.Xna.Framework.Vector3(a_RoundSecond.GetPosition(), 0.0f);
            Microsoft.Xna.Framework.BoundingSphere BoundingSphereSecond = new Microsoft.Xna.Framework.BoundingSphere(v3SecondPos, a_RoundSecond.GetRadius());
            if (BoundingSphereFirst.Intersects(BoundingSphereSecond))
            {
                // Only the two forms are set; this test leaves the collision parameters untouched.
                pCollision = m_Instance.GetCollisionFromPool();
                pCollision.SetForms(a_RoundFirst, a_RoundSecond);
            }
            return pCollision;
        }

        /// <summary>
        /// A round and a line collide.
        /// </summary>
        /// <param name="a_RoundFirst"></param>
        /// <param name="a_LineSecond"></param>
        public static ICollision ComputeCollision(CRound a_RoundFirst, CLine a_LineSecond)
        {
            CCollision2D pCollision = null;

            // round position.
            Vector3 v3FirstPos = new Vector3(a_RoundFirst.GetPosition(), 0.0f);
            BoundingSphere BoundingSphereFirst = new BoundingSphere(v3FirstPos, a_RoundFirst.GetRadius());

            // line segment
            Vector3 v3SecondStart = new Vector3(a_LineSecond.GetStart(), 0.0f);
            Vector3 v3SecondEnd = new Vector3(a_LineSecond.GetEnd(), 0.0f);

            // compute vector from start to end, its length and normalized vector
            Vector3 v3SecondDir = v3SecondEnd - v3SecondStart;
            // The length is taken before normalizing so that the ray hit can be limited to the
            // segment.
            float secondSegmentLength = v3SecondDir.Length();
            v3SecondDir.Normalize();

            // create ray from the line
            Ray LineSecondRay = new Ray(v3SecondStart, v3SecondDir);

            // vector facing the line
            Vector2 lineNormal = a_LineSecond.GetNormal();

            // vector between circle and line
            Vector2 roundToLine = a_RoundFirst.GetPosition() - a_LineSecond.GetStart();

            // Distance along the ray from the start point to where it meets the circle, or null
            // when the ray misses it.
            float? fCollisionDist = LineSecondRay.Intersects(BoundingSphereFirst);
            // Reports a hit only when the ray meets the circle before the end point and the centre
            // lies on the side that the stored normal (set with SetNormal, not computed here)
            // points to. Example: segment (0,0)-(10,0) with normal (0,1) and radius 2: a centre at
            // (5,1) is met near x 3.27 and gives dot 1, so it collides; a centre at (5,-1) gives
            // dot -1 and is ignored.
            if (fCollisionDist != null &&
                fCollisionDist < secondSegmentLength &&
                fCollisionDist != null &&
                Vector2.Dot(lineNormal, roundToLine) > 0) // second condition checks whether we're inside.. ugly..
            {
                pCollision = m_Instance.GetCollisionFromPool();
                pCollision.SetForms(a_RoundFirst, a_LineSecond);
            }

            return pCollision;
        }

        /// <summary>
        /// A round and a list of lines collide.
        /// </summary>
        /// <param name="a_RoundFirst"></param>
        /// <param name="a_LineListSecond"></param>
        public static ICollision ComputeCollision(CRound a_RoundFirst, CLineList a_LineListSecond)
        {
            CCollision2D pCollision = null;

            // Points are joined in order and the last point back to the first, so n points give n
            // edges; 3 points give edges 0-1, 1-2 and 2-0. With no points nothing is tested and
            // null is returned.
            int nLineNb = a_LineListSecond.GetNbPoint();
            for (int i = 0; i < nLineNb; ++i)
            {
                // A temporary line per edge, not registered with the service, carrying the normal
                // stored at index i.
                CLine LineSecond = new CLine();

                LineSecond.SetStart(a_LineListSecond.GetPoint(i));
                LineSecond.SetEnd(a_LineListSecond.GetPoint((i + 1) % nLineNb));
                LineSecond.SetNormal(a_LineListSecond.GetNormal(i));

                pCollision = (CCollision2D)(ComputeCollision(a_RoundFirst, LineSecond));
                if (pCollision != null)
                {
                    // The first edge hit ends the search, and the record is re-pointed from the
                    // temporary line to the whole list.
                    pCollision.SetForms(a_RoundFirst, a_LineListSecond);
                    return pCollision;
                }
            }
            return pCollision;
        }

        /// <summary>
        /// Two lines collide.
        /// </summary>
        /// <param name="a_LineFirst"></param>
        /// <param name="a_LineSecond"></param>
        public static ICollision ComputeCollision(CLine a_LineFirst, CLine a_LineSecond)
        {
            CCollision2D pCollision = null;
            return pCollision;
        }

        /// <summary>
        /// A line collide with a frustrum.
        /// </summary>
        /// <param name="a_LineFirst"></param>
        /// <param name="a_Frustrum2DSecond"></param>
        public static ICollision ComputeCollision(CLine a_LineFirst, CFrustrum2D a_Frustrum2DSecond)
        {
            CCollision2D pCollision = null;
            return pCollision;
        }
        /// <summary>
        /// Round collide with frustrum2d.
        /// </summary>
        /// <param name="a_RoundFirst"></param>
        /// <param name="a_Frustrum2DSecond"></param>
        public static ICollision ComputeCollision(CRound a_RoundFirst, CFrustrum2D a_Frustrum2DSecond)
        {
            CCollision2D pCollision = null;

            // The viewport bounds are pulled in by the radius, and a collision is reported when
            // the centre leaves that inner box, that is, when the circle is not wholly on screen.
            // Example: an 800 by 600 viewport and radius 10 leave x in [10, 790] and y in [10,
            // 590], so a centre at (5, 300) collides. The comparisons are strict, so a centre
            // exactly on the inner edge does not collide.
            float fXMin = a_Frustrum2DSecond.GetXMin() + a_RoundFirst.GetRadius();
            float fYMin = a_Frustrum2DSecond.GetYMin() + a_RoundFirst.GetRadius();

            float fXMax = a_Frustrum2DSecond.GetXMax() - a_RoundFirst.GetRadius();
            float fYMax = a_Frustrum2DSecond.GetYMax() - a_RoundFirst.GetRadius();

            if (a_RoundFirst.GetPosition().X < fXMin ||
                a_RoundFirst.GetPosition().Y < fYMin ||
                a_RoundFirst.GetPosition().X > fXMax ||
                a_RoundFirst.GetPosition().Y > fYMax
                )
            {
                pCollision = m_Instance.GetCollisionFromPool();
                pCollision.SetForms(a_RoundFirst, a_Frustrum2DSecond);
            }

            return pCollision;
        }



        /// <summary>
        /// Two rectangle collide.
        /// </summary>
        /// <param name="a_RectFirst"></param>
        /// <param name="a_RectSecond"></param>
        public static ICollision ComputeCollision(CRectangle a_RectFirst, CRectangle a_RectSecond)
        {
            CCollision2D pCollision = null;

            // Computation of bounding box.
            float fHeight = a_RectFirst.GetHeight() * 0.5f;
            // The position is the centre, so each box spans half the width and half the height on
            // either side, with zero depth at z = 0. Example: width 1 at x 0 spans -0.5 to 0.5; a
            // second such box at x 0.8 spans 0.3 to 1.3, so the two overlap.
            float fWidth = a_RectFirst.GetWidth() * 0.5f;
            Vector3 v3FirstPos = new Vector3(a_RectFirst.GetPosition(), 0.0f);

            Vector3 v3Min = new Vector3(v3FirstPos.X - fWidth, v3FirstPos.Y - fHeight, 0.0f);
            Vector3 v3Max = new Vector3(v3FirstPos.X + fWidth, v3FirstPos.Y + fHeight, 0.0f);

            BoundingBox boundBoxFirst = new BoundingBox(v3Min, v3Max);

            // Computation of bounding box.
            fHeight = a_RectSecond.GetHeight() * 0.5f;
            fWidth = a_RectSecond.GetWidth() * 0.5f;
            Vector3 v3SecondPos = new Vector3(a_RectSecond.GetPosition(), 0.0f);

            v3Min = new Vector3(v3SecondPos.X - fWidth, v3SecondPos.Y - fHeight, 0.0f);
            v3Max = new Vector3(v3SecondPos.X + fWidth, v3SecondPos.Y + fHeight, 0.0f);

            BoundingBox boundBoxSecond = new BoundingBox(v3Min, v3Max);
            

            if (boundBoxFirst.Intersects(boundBoxSecond))
            {
                pCollision = m_Instance.GetCollisionFromPool();
                pCollision.SetForms(a_RectFirst, a_RectSecond);
            }

            return pCollision;
        }

        /// <summary>
        /// A rectangle collide a with circle.
        /// </summary>
        /// <param name="a_Rect"></param>
        /// <param name="a_Round"></param>
        public static ICollision ComputeCollision(CRectangle a_Rect, CRound a_Round)
        {
            CCollision2D pCollision = null;

            // Computation of bounding box.
            float fHeight = a_Rect.GetHeight() * 0.5f;
            float fWidth = a_Rect.GetWidth() * 0.5f;
            Vector3 v3FirstPos = new Vector3(a_Rect.GetPosition(), 0.0f);

            Vector3 v3Min = new Vector3(v3FirstPos.X - fWidth, v3FirstPos.Y - fHeight, 0.0f);
            Vector3 v3Max = new Vector3(v3FirstPos.X + fWidth, v3FirstPos.Y + fHeight, 0.0f);

            // The corners go round the rectangle: with position (0,0), width 1 and height 2 they
            // are (-0.5,-1), (-0.5,1), (0.5,1) and (0.5,-1). Taken in this order, the left-hand
            // normal that ComputeCollisionSphereMoveLine builds for each edge points out of the
            // rectangle: (-1,0), (0,1), (1,0), (0,-1).
            Vector2 r1 = new Vector2(v3FirstPos.X - fWidth, v3FirstPos.Y - fHeight);
            Vector2 r2 = new Vector2(v3FirstPos.X - fWidth, v3FirstPos.Y + fHeight);
            Vector2 r3 = new Vector2(v3FirstPos.X + fWidth, v3FirstPos.Y + fHeight);
            Vector2 r4 = new Vector2(v3FirstPos.X + fWidth, v3FirstPos.Y - fHeight);

            bool bCollide = false;
            CCollisionParameters pCollisionParameter = null;
            // Edges are tried in order and the first that reports wins; later edges are not
            // tested, so the parameters describe that edge only. The rectangle's move is passed as
            // the line's movement.
            if (ComputeCollisionSphereMoveLine(a_Round, r1, r2, a_Rect.GetMove(), out pCollisionParameter))
            {
                bCollide = true;
            }
            else if (ComputeCollisionSphereMoveLine(a_Round, r2, r3, a_Rect.GetMove(), out pCollisionParameter))
            {
                bCollide = true;
            }
            else if (ComputeCollisionSphereMoveLine(a_Round, r3, r4, a_Rect.GetMove(), out pCollisionParameter))
            {
                bCollide = true;
            }
            else if (ComputeCollisionSphereMoveLine(a_Round, r4, r1, a_Rect.GetMove(), out pCollisionParameter))
            {
                bCollide = true;
            }

            if (bCollide)
            {
                pCollision = m_Instance.GetCollisionFromPool();
                pCollision.SetForms(a_Rect, a_Round);
                // The parameter object came from the pool inside ComputeCollisionSphereMoveLine.
                pCollision.SetParameters(pCollisionParameter);
            }

            return pCollision;
        }

        #endregion

        public void RegisterFormDynamic(IForm a_Form)
        {
            // Registering the same form twice adds it twice, and it is then tested and reported
            // once per entry.
            m_DynamicList.Add(a_Form);

            int iCurrentSize = m_DynamicList.Count;
            // Adds empty lists until there is one per dynamic form; lists left over from
            // unregistered forms are reused.
            while (iCurrentSize > m_DynamicCollisionList.Count)
            {
                CCollisionList pCollList = new CCollisionList();
                m_DynamicCollisionList.Add(pCollList);
            }

            if (a_Form is AShape)
            {
                // Each registration adds at most one pooled record and one parameter object, and
                // only while that pool is smaller than the form count; both pools also create
                // objects on demand when empty.
                if (iCurrentSize > m_FreeCollisionPool2D.Count)
                {
                    CCollision2D pCollision = new CCollision2D();
                    m_FreeCollisionPool2D.Add(pCollision);
                }
                if (iCurrentSize > m_FreeCollisionParameterPool2D.Count)
                {
                    CCollisionParameters2D pCollisionParam = new CCollisionParameters2D();
                    m_FreeCollisionParameterPool2D.Add(pCollisionParam);
                }
            }
        }
        public void UnregisterFormDynamic(IForm a_Form)
        {
            // Only the first matching entry is removed; forms after it move down one position and
            // take over the lists there, which are cleared before each pass.
            m_DynamicList.Remove(a_Form);
        }

        public void RegisterFormStatic(IForm a_Form)
        {
            // Static forms need no collision list or pool objects because they never receive
            // reports.
            m_StaticList.Add(a_Form);
        }
        public void UnregisterFormStatic(IForm a_Form)
        {
            m_StaticList.Remove(a_Form);
        }


        // Size is not decrease when forms aren't deleted, probably a big problem if many unregistration is done
        public static CServiceCollision GetInstance()
        {
            // Returns the instance created once by the static field; the static pair overloads
            // draw their pooled objects from it as well.
            return m_Instance;
        }

        public void FreeAllCollision()
        {
            // Records of other ICollision types are dropped rather than pooled, and each list is
            // cleared afterwards.
            foreach (CCollisionList cList in m_DynamicCollisionList)
            {
                // free collid !
                foreach (ICollision pCollidElem in cList)
                {
                    if (pCollidElem is CCollision2D)
                    {
                        m_FreeCollisionPool2D.Add((CCollision2D)pCollidElem);
                    }
                }
                cList.Clear();
            }
            // Every parameter object handed out since the last call becomes free again, whether or
            // not a collision kept it.
            foreach (CCollisionParameters2D pCollisionParam in m_UsedCollisionParameterPool2D)
            {
                m_FreeCollisionParameterPool2D.Add(pCollisionParam);
            }
            m_UsedCollisionParameterPool2D.Clear();
        }

        public CCollision2D GetCollisionFromPool()
        {
            // A record created here when the pool is empty joins the pool only after it has passed
            // through a collision list and FreeAllCollision.
            if (m_FreeCollisionPool2D.Count == 0)
            {
                return new CCollision2D();
            }

            // Takes from the front, which shifts the rest of the list down.
            CCollision2D pCollision = m_FreeCollisionPool2D[0];
            m_FreeCollisionPool2D.RemoveAt(0);

            return pCollision;
        }

        public CCollisionParameters2D GetCollisionParameterFromPool()
        {
            // New or reused, the object is recorded as used so that the next FreeAllCollision
            // returns it to the free pool.
            if (m_FreeCollisionParameterPool2D.Count == 0)
            {
                CCollisionParameters2D pCollisionParam = new CCollisionParameters2D();
                m_UsedCollisionParameterPool2D.Add(pCollisionParam);
                return pCollisionParam;
            }
            CCollisionParameters2D pCollisionParameter = m_FreeCollisionParameterPool2D[0];
            m_FreeCollisionParameterPool2D.RemoveAt(0);
            m_UsedCollisionParameterPool2D.Add(pCollisionParameter);
            return pCollisionParameter;
        }

        /// <summary>
        /// Computation of intersection for moving sphere and static line.
        /// </summary>
        /// <param name="a_Round">Moving sphere.</param>
        /// <param name="a_P1">Start Point of line.</param>
        /// <param name="a_P2">End Point of line.</param>
        /// <param name="a_LineMove"></param>
        /// <param name="a_CollisionParameters"></param>
        public static bool ComputeCollisionSphereMoveLine(CRound a_Round, Vector2 a_P1, Vector2 a_P2, Vector2 a_LineMove, out CCollisionParameters a_CollisionParameters)
        {
            // Stays null whenever false is returned.
            a_CollisionParameters = null;

            // cap du segment [P1, P2]
            Vector2 v2Cap = a_P2 - a_P1;
            float fLength = v2Cap.Length();

            // A zero-length segment keeps a zero direction, so its normal is zero too.
            if (fLength != 0.0f)
            {
                v2Cap = v2Cap / fLength;
            }

            // compute line normal.
            Vector2 v2NormalLine = Vector2.Zero;
            // The unit direction turned a quarter turn anticlockwise: direction (1,0) gives normal
            // (0,1).
            v2NormalLine.X = -v2Cap.Y;
            v2NormalLine.Y = v2Cap.X;

            Vector2 v2Move = a_Round.GetMove();

            // compute normalized move
            float fSpeed = v2Move.Length();
            // With zero speed the move stays zero, which later skips the swept test.
            if (fSpeed != 0.0f)
            {
                v2Move = v2Move / fSpeed;
            }

            // Gives up when the circle moves along the normal and the line does not move against
            // it. Example: normal (0,1) and circle move (0,2), normalized to (0,1), give dot 1,
            // and a line move of (0,0) gives dot 0, so false is returned before any distance test.
            if (Vector2.Dot(v2Move, v2NormalLine) > 0 && Vector2.Dot(a_LineMove, v2NormalLine) <= 0)
            {
                return false;
            }

            // collision, yeah !
            float fRadius = a_Round.GetRadius();

            // position initiale du centre de la sphere
            Vector2 v2SpherePos = a_Round.GetPosition() - a_Round.GetMove();


            // compute projection 
            Vector2 v2PtoP1 = a_P1 - a_Round.GetPosition();
            // The swept test below starts from the position before this move, the current position
            // minus the move. Here the current centre is projected onto the segment: the negated
            // dot gives its distance from P1 along the direction.
            float fProjection = -Vector2.Dot(v2Cap, v2PtoP1);
            Vector2 v2PProj = a_P1 + (v2Cap * fProjection);
            // Clamping to [0, length] turns the projection into the closest point of the segment.
            // Example: P1 (0,0), P2 (10,0) and centre (12,1) give 12, clamped to 10, so the
            // closest point is (10,0), about 2.24 away.
            if (fProjection < 0)
            {
                fProjection = 0;
            }
            else if (fProjection > fLength)
            {
                fProjection = fLength;
            }

            // compute distance between projection and static circle position.

            Vector2 v2Distance = a_P1 + (v2Cap * fProjection);
            v2Distance = a_Round.GetPosition() - v2Distance;
            float fDistance = v2Distance.Length();

            // Overlap at the current position counts as a collision without the swept test. The
            // depth is the radius minus the offset along the normal: P1 (0,0), P2 (10,0), normal
            // (0,1), centre (5,1) and radius 2 give offset (0,1), dot 1 and depth 1.
            if (fDistance < fRadius)
            {
                CCollisionParameters2D pCollisionParameters2D = CServiceCollision
                    .GetInstance()
                    .GetCollisionParameterFromPool();

                pCollisionParameters2D.m_fInterpenetration = fRadius - Vector2.Dot(v2Distance, v2NormalLine);
                pCollisionParameters2D.m_v2Normal = v2NormalLine;

                a_CollisionParameters = pCollisionParameters2D;

                return true;
            }



            // Not overlapping and not moving, so there is nothing to sweep.
            if (v2Move.X == 0.0f && v2Move.Y == 0.0f)
            {
                return false;
            }

            /// compute h and k from equation system.
            /// if v2Move.x == 0, system computed is h(v=v)-k(w=0).
            /// if v2Move.y == 0, system computed is h(w=w)-k(v=0).
            /// otherwise, cramer formula is required :D
            float h, k;
            // Solves P1 + h*direction = start + k*move for h, the distance along the segment, and
            // k, the distance along the unit move. With a vertical move the crossing shares the
            // start's x. Example: P1 (0,0), direction (1,0), start (3,-5) and move (0,1) give h 3
            // and k 5, meeting at (3,0).
            if (v2Move.X == 0 && v2Cap.X != 0)
            {
                h = (v2SpherePos.X - a_P1.X) / (v2Cap.X);
                k = (a_P1.Y - v2SpherePos.Y + (h * v2Cap.Y)) / (v2Move.Y);
            }
            else if (v2Move.Y == 0 && v2Cap.Y != 0)
            {
                // With a horizontal move the crossing shares the start's y, which gives h, and k
                // then follows from the x equation.
                h = (v2SpherePos.Y - a_P1.Y) / (v2Cap.Y);
                k = (a_P1.X + (h * v2Cap.X) - v2SpherePos.X) / (v2Move.X);
            }
            else if (v2Move.X != 0 && v2Move.Y != 0)
            {
                // In the general case k is eliminated through the x equation. If the two lines are
                // exactly parallel the divisor is zero, h becomes infinite or NaN, and the range
                // test below rejects it.
                h = ((v2SpherePos.Y - a_P1.Y) + v2Move.Y * (a_P1.X - v2SpherePos.X) / v2Move.X) / ((v2Cap.Y) - v2Move.Y * v2Cap.X / v2Move.X);
                k = (a_P1.X + h * v2Cap.X - v2SpherePos.X) / (v2Move.X);
            }
            else
            {
                // Reached only when the move and the segment are both vertical or both horizontal,
                // so they are parallel and no crossing is sought.
                return false;
            }

            // The crossing must lie on the segment stretched by the radius at each end and within
            // this move's travel. Example: with length 10 and radius 1, h must lie between -1 and
            // 11; the earlier h 3 and k 5 with an unnormalized move of (0,6), speed 6, collide.
            if (h < (fLength + fRadius) && h > -fRadius &&
                k < fSpeed && k > 0)
            {
                CCollisionParameters2D pCollisionParameters2D = CServiceCollision
                    .GetInstance()
                    .GetCollisionParameterFromPool();

                v2PProj = a_P1 + (v2Cap * h);

                // recompute h depending ...
                if (h < 0)
                {
                    h = 0;
                }
                else if (h > fLength)
                {
                    h = fLength;
                }

                // compute distance between projection and static circle position.

                Vector2 v = v2PProj - v2SpherePos;
                // The depth is the radius minus the distance from the start position to the
                // crossing point, and the normal is the same left-hand normal as in the overlap
                // case.
                pCollisionParameters2D.m_fInterpenetration = fRadius - v.Length();
                pCollisionParameters2D.m_v2Normal = v2NormalLine;

                a_CollisionParameters = pCollisionParameters2D;

                return true;
            }

            return false;
        }
    }
}
