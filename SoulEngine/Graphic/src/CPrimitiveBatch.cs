using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace SoulEngine.Graphic
{
    /// <summary>
    /// PrimitiveBatch is a class that handles efficient rendering for us.
    /// It allows us to queue up multiple calls to AddVertex, and then renders
    /// them all in one call to DrawUserPrimitives when we call End.
    /// </summary>
    public class CPrimitiveBatch : IDisposable
    {
        #region Constants / fields

        /// <summary>
        /// The default size of the vertex buffer.
        /// </summary>
        private const int DefaultBufferSize = 500;

        /// <summary>
        /// Keeps track of how many vertices are currently queued.
        /// </summary>
        private int positionInBuffer;

        /// <summary>
        /// Vertices are stored in this array until AddVertex is called the
        /// number of times required by the PrimitiveType, and then they are rendered.
        /// </summary>
        private VertexPositionColor[] vertices = new VertexPositionColor[DefaultBufferSize];

        /// <summary>
        /// The VertexDeclaration tells our graphics device what kind of data it will
        /// be getting in our vertex buffer (position and color in our case).
        /// </summary>
        private VertexDeclaration vertexDeclaration;

        /// <summary>
        /// The effect is what we use to render our primitives.
        /// </summary>
        private BasicEffect basicEffect;

        /// <summary>
        /// Every time we call DrawUserPrimitives, the graphics device gets
        /// a reference to the device property, so it knows where to get the data to
        /// render. We'll initialize this to null, but keep a reference to it so we
        /// don't have to get it over and over while rendering.
        /// </summary>
        private GraphicsDevice device;

        /// <summary>
        /// This tells us the primitive type (PointList, LineList, LineStrip,
        /// TriangleList, or TriangleStrip) that we're currently using to render.
        /// </summary>
        private PrimitiveType primitiveType;

        /// <summary>
        /// This keeps track of how many vertices are required to render the current
        /// PrimitiveType once.
        /// </summary>
        private int numVertsPerPrimitive;

        /// <summary>
        /// This bool keeps track of whether we're between calls to Begin/End.
        /// </summary>
        private bool hasBegun;

        /// <summary>
        /// The Dispose method will set this to true so we don't try to use its
        /// objects or call Dispose on them twice.
        /// </summary>
        private bool isDisposed;

		/// <summary>
		/// An XNA axis aligned Rectangle is Clock wise !
		/// </summary>
		private bool m_bClockWiseTriangle;

        #endregion


        #region Constructors

        /// <summary>
        /// Constructs a PrimitiveBatch for a graphics device. This creates the
        /// VertexDeclaration and BasicEffect, as well as allocating space for
        /// 500 vertices. Note that throughout the code I use 500 vertices as
        /// a good size to flush the buffer at, but you can experiment with this
        /// number to see what works best for your game.
        /// </summary>
        public CPrimitiveBatch(GraphicsDevice graphicsDevice)
            : this(graphicsDevice, 0, graphicsDevice.Viewport.Width, 0, graphicsDevice.Viewport.Height)
        {
        }

        /// <summary>
        /// Constructs a PrimitiveBatch for a graphics device and
        /// An horizontal and vertical extremum value for coodinate
        /// </summary>
        /// <param name="graphicsDevice"></param>
        /// <param name="a_fXMin">the starting x coordinate for horizontal axis</param>
        /// <param name="a_fXMax">the last x coordinate for horizontal axis</param>
        /// <param name="a_fYMin">the starting y coordinate for vertical axis</param>
        /// <param name="a_fYMax">the last y coordinate for horizontal axis</param>
        public CPrimitiveBatch(GraphicsDevice graphicsDevice, float a_fXMin, float a_fXMax, float a_fYMin, float a_fYMax)
        {
            if (graphicsDevice == null)
            {
                throw new ArgumentNullException("graphicsDevice");
            }

            device = graphicsDevice;

            vertexDeclaration = VertexPositionColor.VertexDeclaration;

            basicEffect = new BasicEffect(graphicsDevice);
            basicEffect.VertexColorEnabled = true;
            // The projection maps the given extents to the screen. The one-argument constructor
            // passes 0..Width and 0..Height, so y grows upward from the bottom-left corner.
            // Vertices are written with z = 0, which lies inside the 0..1 depth range.
            basicEffect.Projection = Matrix.CreateOrthographicOffCenter(a_fXMin, a_fXMax, a_fYMin, a_fYMax, 0, 1);


			// Axis aligned rectangle ? 
			// An XNA axis aligned Rectangle is Clock wise !
			if (Math.Sign(a_fXMin - a_fXMax) == Math.Sign(a_fYMin - a_fYMax))
			{
				m_bClockWiseTriangle = true;
			}
			else
			{
				m_bClockWiseTriangle = false;
			}
        }

        #endregion

        /// <summary>
        /// This method allows us to let the garbage collector clean up the
        /// vertexDeclaration, basicEffect, and vertices resources for us.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This method allows us to overload the Dispose method, in case all our
        /// PrimitiveBatch objects aren't located in this class.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Guarded by isDisposed, so a second call does nothing. With disposing false, no
            // device resource is released.
            if (disposing && !isDisposed)
            {
                if (vertexDeclaration != null)
                {
                    vertexDeclaration.Dispose();
                }

                if (basicEffect != null)
                {
                    basicEffect.Dispose();
                }

                isDisposed = true;
            }
        }
        
        /// <summary>
        /// Begin is called to tell the PrimitiveBatch what kind of primitives will be
        /// drawn, and to prepare the graphics card to render those primitives.
        /// </summary>
        /// <param name="primitiveType"></param>
        public void Begin(PrimitiveType primitiveType)
        {
            if (hasBegun)
            {
                throw new InvalidOperationException
                    ("End must be called before Begin can be called again.");
            }

            // Only list types are allowed, because Flush may split the queue between primitives.
            // Strip and fan primitives share vertices, so splitting them would break the shape.
            if (primitiveType == PrimitiveType.LineStrip
                || primitiveType == PrimitiveType.TriangleStrip)
            {
                throw new NotSupportedException
                    ("The specified primitiveType is not supported by PrimitiveBatch.");
            }

            this.primitiveType = primitiveType;
            // This must be set before AddVertex, which uses it as a modulus.
            numVertsPerPrimitive = NumVertsPerPrimitive(primitiveType);

            //this loop will run once for each pass we have in our effect.
            //basic effect only has one pass, so this will only run once.
            //If we were doing something fancy with our effect,
            //like rendering a reflection or a halo or something, we could have multiple passes
            foreach (EffectPass pass in basicEffect.CurrentTechnique.Passes)
            {
                //basicEffect.CurrentTechnique.Passes returns a collection of all the passes in the technique.
                //we call Apply() on the current pass to get it ready to render!
                pass.Apply();
            }

            hasBegun = true;
        }


        /// <summary>
        /// AddVertex is called to add another vertex to be rendered. To draw
        /// a point, AddVertex must be called once. For lines, twice, and for
        /// triangles 3 times. This function can only be called once begin has
        /// been called.
        /// If there is not enough room in the vertex buffer, it will be flushed
        /// (see the Flush method) and then the vertex will be added.
        /// </summary>
        /// <param name="vertex"></param>
        /// <param name="color"></param>
        public void AddVertex(Vector2 vertex, Color color)
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException
                    ("Begin must be called before AddVertex can be called.");
            }

            // Flushing happens only at a primitive boundary, so one primitive is never split
            // across two draw calls. Example with 500 slots and triangles: at position 498, 498 +
            // 3 >= 500, so 166 triangles are drawn and the new vertex goes to slot 0.
            bool wrapAround = (positionInBuffer % numVertsPerPrimitive) == 0;

            if (wrapAround && positionInBuffer + numVertsPerPrimitive >= vertices.Length)
            {
                Flush();
            }

            vertices[positionInBuffer].Position = new Vector3(vertex, 0);
            vertices[positionInBuffer].Color = color;
            positionInBuffer++;
        }


        /// <summary>
        /// End is called once all the primitives have been drawn using AddVertex.
        /// it will call Flush to actually submit the draw call to the graphics card, and
        /// then tell the basicEffect to end.
        /// </summary>
        public void End()
        {
            if (!hasBegun)
            {
                throw new InvalidOperationException
                    ("Begin must be called before End can be called.");
            }

            //Draw whatever the user wanted us to draw

            Flush();

            // Cleared only after the passes and the effect have ended, so a new Begin is allowed
            // again.
            hasBegun = false;
        }




        /// <summary>
        /// Flush is called to issue the draw call to the graphics card. Once the
        /// draw call is made, positionInBuffer is reset, so that future calls
        /// to AddVertex can start over at the beginning of the vertex buffer.
        /// </summary>
        public void Flush()
        {
            // The primitive count uses integer division, so the vertices of an unfinished
            // primitive are dropped and later overwritten. For example, 5 vertices in a line list
            // draw 2 lines.
            if (!hasBegun)
            {
                throw new InvalidOperationException
                    ("Begin must be called before Flush can be called.");
            }

            //no sense going any further if there's nothing to actually draw

            if (positionInBuffer == 0)
            {
                return;
            }

            //how many primitives will we draw?

            int primitiveCount = positionInBuffer / numVertsPerPrimitive;

            //submit the draw call to the graphics card
			device.DrawUserPrimitives<VertexPositionColor>(primitiveType, vertices, 0, primitiveCount);

            //now that the draw call has been made, it's okay to reset positionInBuffer to 0

            positionInBuffer = 0;
        }






        /// <summary>
        /// DrawCircle draws a hollow circle around a center point for us using the
        /// basic shapes we already know how to draw.
        /// </summary>
        /// <param name="a_v2Where">where is the center of the circle</param>
        /// <param name="a_fRadius">how big is the circle</param>
        /// <param name="a_iPointNb">how many points does the circle have</param>
        public void DrawCircle(Vector2 a_v2Where, float a_fRadius, int a_iPointNb)
        {
            DrawCircle(a_v2Where, a_fRadius, a_iPointNb, Color.White);
        }
        /// <summary>
		/// Draw a circle
		/// </summary>
        /// <param name="a_v2Where">where is the center of the circle</param>
        /// <param name="a_fRadius">how big is the circle</param>
        /// <param name="a_iPointNb">how many points does the circle have</param>
        /// <param name="a_Color"></param>
        public void DrawCircle(Vector2 a_v2Where, float a_fRadius, int a_iPointNb, Color a_Color)
        {
            // Each shape call runs its own Begin and End. Calling it between a caller's Begin and
            // End throws InvalidOperationException.
            Begin(PrimitiveType.LineList);

            // One segment per point: 4 points give a step of TwoPi/4 and draw a square. With zero
            // or negative points the loop never runs and nothing is drawn.
            float iDeltaAngle = MathHelper.TwoPi / a_iPointNb;
            // Segment i runs from angle i*step to (i+1)*step, so the last segment closes back at
            // angle 0. Every rim point is computed twice.
            for (int i = 0; i < a_iPointNb; i++)
            {
                float A1 = (float)Math.Cos(i * iDeltaAngle);
                float B1 = (float)Math.Sin(i * iDeltaAngle);
                float A2 = (float)Math.Cos((i + 1) * iDeltaAngle);
                float B2 = (float)Math.Sin((i + 1) * iDeltaAngle);

                A1 *= a_fRadius;
                B1 *= a_fRadius;
                A2 *= a_fRadius;
                B2 *= a_fRadius;

                AddVertex(a_v2Where + new Vector2(A1, B1), a_Color);
                AddVertex(a_v2Where + new Vector2(A2, B2), a_Color);
            }

            End();
        }

        /// <summary>
        /// DrawCircle dras a filled circle for us.
        /// </summary>
        /// <param name="a_v2Where">where is the center of the circle</param>
        /// <param name="a_fRadius">how big is the circle</param>
        /// <param name="a_iPointNb">how many points does the circle have</param>
        public void DrawCircleFilled(Vector2 a_v2Where, float a_fRadius, int a_iPointNb)
        {
            DrawCircleFilled(a_v2Where, a_fRadius, a_iPointNb, Color.White);
        }
        /// <summary>
        /// DrawCircle dras a filled circle for us.
        /// </summary>
        /// <param name="a_v2Where">where is the center of the circle</param>
        /// <param name="a_fRadius">how big is the circle</param>
        /// <param name="a_iPointNb">how many points does the circle have</param>
        /// <param name="a_Color"></param>
        public void DrawCircleFilled(Vector2 a_v2Where, float a_fRadius, int a_iPointNb, Color a_Color)
        {
            Begin(PrimitiveType.TriangleList);

            float iDeltaAngle = MathHelper.TwoPi / a_iPointNb;
            for (int i = 0; i < a_iPointNb; i++)
            {
                float A1 = (float)Math.Cos(i * iDeltaAngle);
                float B1 = (float)Math.Sin(i * iDeltaAngle);
                float A2 = (float)Math.Cos((i + 1) * iDeltaAngle);
                float B2 = (float)Math.Sin((i + 1) * iDeltaAngle);

                A1 *= a_fRadius;
                B1 *= a_fRadius;
                A2 *= a_fRadius;
                B2 *= a_fRadius;

				// Each triangle is two neighbouring rim points plus the center. This flag only
				// decides the order of the two rim points, which sets the triangle winding that
				// culling checks.
				if (m_bClockWiseTriangle)
                {
					AddVertex(a_v2Where + new Vector2(A2, B2), a_Color);
					AddVertex(a_v2Where + new Vector2(A1, B1), a_Color);
				}
				else
				{
					AddVertex(a_v2Where + new Vector2(A1, B1), a_Color);
					AddVertex(a_v2Where + new Vector2(A2, B2), a_Color);
				}

                AddVertex(a_v2Where, a_Color);
            }

            End();
        }

        /// <summary>
        /// DrawLine just handles beginning and ending the primitive batch, as well as
        /// handling the vertices for us.
        /// </summary>
        /// <param name="a_v2Start"></param>
        /// <param name="a_v2End"></param>
        public void DrawLine(Vector2 a_v2Start, Vector2 a_v2End)
        {
            DrawLine(a_v2Start, a_v2End, Color.White);
        }
        /// <summary>
        /// DrawLine just handles beginning and ending the primitive batch, as well as
        /// handling the vertices for us.
        /// </summary>
        /// <param name="a_v2Start"></param>
        /// <param name="a_v2End"></param>
        /// <param name="a_Color"></param>
        public void DrawLine(Vector2 a_v2Start, Vector2 a_v2End, Color a_Color)
        {
            Begin(PrimitiveType.LineList);

            AddVertex(a_v2Start, a_Color);
            AddVertex(a_v2End, a_Color);

            End();
        }

        /// <summary>
        /// DrawRectangle handles all the work for us of drawing the four lines that make
        /// up a rectangle. This could be further optimized by figuring out how many lines
        /// we would need, putting all the points into a vertex array, and then drawing the final array all at once.
        /// </summary>
        /// <param name="a_v2Start"></param>
        /// <param name="a_v2End"></param>
        public void DrawRectangle(Vector2 a_v2Start, Vector2 a_v2End)
        {
            DrawRectangle(a_v2Start, a_v2End, Color.White);
        }
        /// <summary>
        /// DrawRectangle handles all the work for us of drawing the four lines that make
        /// up a rectangle. This could be further optimized by figuring out how many lines
        /// we would need, putting all the points into a vertex array, and then drawing the final array all at once.
        /// </summary>
        /// <param name="a_v2Start"></param>
        /// <param name="a_v2End"></param>
        /// <param name="a_Color"></param>
        public void DrawRectangle(Vector2 a_v2Start, Vector2 a_v2End, Color a_Color)
        {
            // The corners are visited in this order: start, (end.X, start.Y), end, (start.X,
            // end.Y), back to start. Each side is its own Begin/End, so a rectangle costs four
            // draw calls.
            Vector2 a = a_v2Start;
            Vector2 b = a;

            b.X = a_v2End.X;
            DrawLine(a, b, a_Color);

            a = b;
            b.Y = a_v2End.Y;
            DrawLine(a, b, a_Color);

            a = b;
            b.X = a_v2Start.X;
            DrawLine(a, b, a_Color);

            a = b;
            b.Y = a_v2Start.Y;
            DrawLine(a, b, a_Color);
        }


        /// <summary>
        /// NumVertsPerPrimitive is a small helper function that returns the number
        /// of vertices used to draw each primitive.
        /// </summary>
        /// <param name="primitive"></param>
        /// <returns></returns>
        private static int NumVertsPerPrimitive(PrimitiveType primitive)
        {
            int numVertsPerPrimitive;
            switch (primitive)
            {
                case PrimitiveType.LineList:
                    numVertsPerPrimitive = 2;
                    break;

                case PrimitiveType.TriangleList:
                    numVertsPerPrimitive = 3;
                    break;

                case PrimitiveType.PointList:
                    numVertsPerPrimitive = 1;
                    break;

                default:
                    throw new InvalidOperationException("primitive is not valid");
            }
            return numVertsPerPrimitive;
        }
    }
}
