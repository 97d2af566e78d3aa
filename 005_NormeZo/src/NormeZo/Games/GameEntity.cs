using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace NormeZo.Games
{
    class GameEntity
    {
        /// <summary>
        /// Used for a specific uniqeName
        /// </summary>
        public string uniqeName;

        public int _Sprite_Width, _Sprite_Height, _Sprite_Size_Width, _Sprite_Size_Height;
        /// <summary>
        /// Reference frame length in milliseconds: Direction is the distance moved per 60 ms of
        /// elapsed time.
        /// </summary>
        protected const float refTimeInMilli = 60f;

        //Sometimes the Sprite linking get lost, then only the Values are resaved
        public void SaveSpriteValues() 
        {
            _Sprite_Width = Sprite.Width;
            _Sprite_Height = Sprite.Height;

            _Sprite_Size_Width = Sprite.Size.Width;
            _Sprite_Size_Height = Sprite.Size.Height;
        }

        public Bitmap Sprite { get; set; }

        public PointF Position { get; set; }

        public PointF Direction { get; set; }

        /// <summary>
        /// given in degree
        /// </summary>
        public float Rotation { get; set; }

        /// <summary>
        /// between 0 and 1
        /// </summary>
        public float Alpha { get; set; }

        /// <summary>
        /// visible portion of the image
        /// used for example for cropping
        /// </summary>
        public Size Size { get; set; }

        public Rectangle ClipRectangle { get; set; }

        /// <summary>
        /// only for old images, the squared once, not the new once that have different x and y sizes 
        /// </summary>
        public Boolean UseOldRotation { get; set; }

        /// <summary>
        /// accelerator for the direction --> for example for clouds which should move faster up
        /// (varible needed, otherwise add direction up different for every cloud)
        /// </summary>
        public int MoveSpeedMultiplicator { get; set; }

        public GameQuadrilateral CollisionRectangle { get; set; }
        

        public GameEntity()
        {
            Sprite = new Bitmap(1, 1);
            Position = new PointF();
            Direction = new PointF();
            Rotation = 0f;
            Alpha = 1f;
            MoveSpeedMultiplicator = 1;

        }

        public GameEntity(String fName)
        {
            Sprite = new Bitmap(fName);
            Position = new PointF();
            Direction = new PointF();
            Rotation = 0f;
            Alpha = 1f;
            MoveSpeedMultiplicator = 1;
        }

        public GameEntity(Bitmap sprite)
        {
            Sprite = sprite;
            Position = new PointF();
            Direction = new PointF();
            Rotation = 0f;
            Alpha = 1f;
            MoveSpeedMultiplicator = 1;
        }


        /// <summary>
        /// Only the Sprite is replaced; the other values are copied from other, including the same
        /// CollisionRectangle instance.
        /// </summary>
        public GameEntity(Bitmap sprite, GameEntity other)
        {
            Sprite = sprite;
            Position = other.Position;
            Direction = other.Direction;
            Rotation = other.Rotation;
            Alpha = other.Alpha;
            MoveSpeedMultiplicator = other.MoveSpeedMultiplicator;
            Size = other.Size;
            ClipRectangle = other.ClipRectangle;
            UseOldRotation = other.UseOldRotation;
            CollisionRectangle = other.CollisionRectangle;
        }

        /// <summary>
        /// Drawing the image of this GameEntity with all transformations(alpha,rotation)
        /// </summary>
        /// <returns>The transformed Image of Sprite</returns>
        public virtual Bitmap Draw()
        {
            return Draw(Sprite.Size);
        }

        /// <summary>
        /// Same as default, but can resize the image outcome
        /// Very useful for stretching and makes the usage easier
        /// </summary>
        /// <param name="size">
        /// New size of the image 
        /// Can also be smaller
        /// But should normally be bigger to support rotation and alpha</param>
        public virtual Bitmap Draw(Size size)
        {
            try
            {
                Bitmap newImageWithoutRot = new Bitmap(size.Width, size.Height);
                // The sprite is first copied onto a canvas of its own size; the old rotation spins
                // it there, so corners reaching past that canvas are cut off.
                Bitmap bmp = new Bitmap(Sprite.Width, Sprite.Height);

                // draw spin
                {
                    Graphics g = Graphics.FromImage(bmp);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;

                    g.TranslateTransform(bmp.Width / 2f, bmp.Height / 2f);
                    if (UseOldRotation)
                    {
                        g.RotateTransform(Rotation);
                    }
                    g.TranslateTransform(-(float)(bmp.Width) / 2, -(float)(bmp.Height) / 2);

                    if (UseOldRotation)
                    {
                        g.DrawImage(Sprite, 0, 0, bmp.Width, bmp.Height);
                    }
                    else
                    {
                        try
                        {
                            // Unscaled drawing keeps the sprite's pixel size; a failure here is
                            // swallowed and leaves the canvas empty.
                            g.DrawImageUnscaled(Sprite, 0, 0);
                        }
                        catch { }
                    }
                    g.Dispose();
                }

                {
                    // alpha transform
                    ColorMatrix matrix = new ColorMatrix();
                    // Matrix33 scales the alpha channel, so Alpha 0.5 draws every pixel at half
                    // its opacity.
                    matrix.Matrix33 = Alpha;

                    ImageAttributes attributes = new ImageAttributes();
                    attributes.SetColorMatrix(matrix);


                    Graphics g = Graphics.FromImage(newImageWithoutRot);
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(bmp, new Rectangle(Point.Empty, newImageWithoutRot.Size), 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, attributes);

                    g.Dispose();
                    bmp.Dispose();

                    if (!UseOldRotation)
                    {
                        // RotateImage returns a new bitmap sized to the rotated bounds, so the
                        // result can be bigger than the requested size.
                        Bitmap unrotated = newImageWithoutRot;
                        newImageWithoutRot = RotateImage(unrotated, Rotation);
                        unrotated.Dispose();
                    }
                }

                return newImageWithoutRot;

            }
            catch
            {
                // Any failure while drawing yields an empty transparent bitmap of the requested
                // size instead of an exception.
                return new Bitmap(size.Width, size.Height);
            }
        }

        /// <summary>
        /// Retrieves the Matrix for Rotation
        /// </summary>
        /// <param name="bmpSrc">Input Image</param>
        /// <param name="theta">Rotation in Degrees</param>
        private Matrix getRotationMatrix(Image bmpSrc, float theta)
        {
            Matrix mRotate = new Matrix();
            // Moving the centre to the origin first makes the rotation turn about the image
            // centre.
            mRotate.Translate(-bmpSrc.Width / 2f, -bmpSrc.Height / 2f, MatrixOrder.Append);
            mRotate.RotateAt(theta, new PointF(0, 0), MatrixOrder.Append);
            return mRotate;
        }


        /// <summary>
        /// Rotates a Bitmap around with a theta Angle(degress).
        /// The result is written on a bigger canvas, in order to make complete rotation possible.
        /// Higher Quality than "Draw()" but slower as well
        /// If you need faster rotation better call Draw() first with the rotations you desire
        /// </summary>
        /// <param name="bmpSrc">Input Image</param>
        /// <param name="theta">Rotation in Degrees (Optimal in 0 .. 90 Range)</param>
        /// <returns>Rotated Image</returns>
        public Bitmap RotateImage(Bitmap bmpSrc, float theta)
        {
            if (UseOldRotation)
            {
                Matrix mRotate = new Matrix();
                // The integer halves here drop half a pixel on odd sizes, unlike the float halves
                // in the other branch.
                mRotate.Translate(-bmpSrc.Width / 2, -bmpSrc.Height / 2, MatrixOrder.Append);
                mRotate.RotateAt(theta, new Point(0, 0), MatrixOrder.Append);
                using (GraphicsPath gp = new GraphicsPath())
                {
                    // Only top left, top right and bottom left are given, as DrawImage with three
                    // points infers the fourth corner.
                    gp.AddPolygon(new Point[] { new Point(0, 0), new Point(bmpSrc.Width, 0), new Point(0, bmpSrc.Height) });
                    gp.Transform(mRotate);
                    PointF[] pts = gp.PathPoints;


                    Rectangle bbox = boundingBox(bmpSrc, mRotate);
                    Bitmap bmpRet = new Bitmap(bbox.Width, bbox.Height);

                    // Draw the image onto the new bitmap rotated.
                    using (Graphics g = Graphics.FromImage(bmpRet))
                    {
                        // Piece together our rotation matrix
                        Matrix mTransform = new Matrix();

                        // first translate to center of new image
                        mTransform.Translate(bmpRet.Width / 2, bmpRet.Height / 2, MatrixOrder.Append);

                        // set our transform
                        g.Transform = mTransform;

                        // Draw the image onto the graphics object with the given points as a
                        // parallelogram to alter the image rectangular
                        // 3 Points in, two out -> remaining point is bottom left corner
                        g.DrawImage(bmpSrc, pts);
                    }


                    return bmpRet;
                }
            }


            {
                Matrix mRotate_ = new Matrix();
                mRotate_.Translate(-bmpSrc.Width / 2f, -bmpSrc.Height / 2f, MatrixOrder.Append);
                mRotate_.RotateAt(theta, new PointF(0, 0), MatrixOrder.Append);
                using (GraphicsPath gp = new GraphicsPath())
                {
                    gp.AddPolygon(new Point[] { new Point(0, 0), new Point(bmpSrc.Width, 0), new Point(0, bmpSrc.Height) });
                    gp.Transform(mRotate_);
                    PointF[] pts = gp.PathPoints;

                    // Create a bounding box around the transformed image to create a blank
                    // canvas we will draw the new rotated bitmap onto
                    Rectangle bbox = boundingBox(bmpSrc, mRotate_);
                    Bitmap bmpRet = new Bitmap(bbox.Width, bbox.Height);

                    // Draw the image onto the new bitmap rotated.
                    using (Graphics g = Graphics.FromImage(bmpRet))
                    {
                        // Piece together our rotation matrix
                        Matrix mTransform = new Matrix();

                        // first translate to center of new image
                        mTransform.Translate(bmpRet.Width / 2f, bmpRet.Height / 2f, MatrixOrder.Append);

                        // set our transform
                        g.Transform = mTransform;

                        // Draw the image onto the graphics object with the given points as a
                        // parallelogram to alter the image rectangular
                        // 3 Points in, two out -> remaining point is bottom left corner
                        g.DrawImage(bmpSrc, pts);
                    }
                    return bmpRet;
                }
            }
        }

        /// <summary>
        /// Returns the axis-aligned bounds of the rotated image placed at position, and as a side
        /// effect replaces CollisionRectangle.
        /// </summary>
        public Rectangle getCollisionBox(Image img, float theta, PointF position)
        {
            Matrix rotationMatrix = getRotationMatrix(img, theta);

            var boundingBox2 = boundingBox(img, rotationMatrix);

            createCollisionBox(img, theta, position, boundingBox2);

            // The bounding box is relative to the image centre, so half the image size is added
            // back to place it at position.
            return new Rectangle((int)(boundingBox2.Left + position.X + img.Width / 2), (int)(boundingBox2.Top + position.Y + img.Height / 2f), boundingBox2.Width, boundingBox2.Height);
        }


        /// <summary>
        /// works with a rotation on original picture
        /// </summary>
        private void createCollisionBox(Image img, float theta, PointF position, Rectangle rotatedBounds)
        {
            Point rotationPoint = new Point(img.Width / 2, img.Height / 2);

            GraphicsUnit g = GraphicsUnit.World;
            Rectangle baseBox = Rectangle.Ceiling(img.GetBounds(ref g));

            Point topLeftPoint = new Point(baseBox.Left, baseBox.Top);
            Point topRightPoint = new Point(baseBox.Right, baseBox.Top);
            Point bottomRightPoint = new Point(baseBox.Right, baseBox.Bottom);
            Point bottomLeftPoint = new Point(baseBox.Left, baseBox.Bottom);

            Point[] oldPoints = { topLeftPoint, topRightPoint, bottomRightPoint, bottomLeftPoint };
            Point[] newPoints = { topLeftPoint, topRightPoint, bottomRightPoint, bottomLeftPoint };

            for (int i = 0; i < oldPoints.Length; i++)
            {
                newPoints[i] = rotatePoint(rotationPoint, theta, new Point(oldPoints[i].X, oldPoints[i].Y));
                if (theta != 0)
                {
                    // Draw() places the rotated bounds at position with the sprite turned about
                    // their centre, so the corners move by half the growth of the bounds.
                    newPoints[i].Offset(new Point((int)(position.X) + rotatedBounds.Width / 2 - rotationPoint.X, (int)(position.Y) + rotatedBounds.Height / 2 - rotationPoint.Y));
                }
                else
                {
                    newPoints[i].Offset(new Point((int)position.X, (int)(position.Y)));
                }
            }

            // Corners go in clockwise order from top left, while GameQuadrilateral names its
            // second and third fields leftBottom and rightTop.
            CollisionRectangle = new GameQuadrilateral(newPoints);
        }


        private Point rotatePoint(Point rotationPoint, float angle, Point givenPoint)
        {
            // The angle is in degrees; with screen coordinates, where y points down, a positive
            // angle turns clockwise.
            float sinus = (float)Math.Sin(angle * Math.PI / 180);
            float cosinus = (float)Math.Cos(angle * Math.PI / 180);

            givenPoint.X -= rotationPoint.X;
            givenPoint.Y -= rotationPoint.Y;

            float preX = givenPoint.X * cosinus - givenPoint.Y * sinus;
            float preY = givenPoint.X * sinus + givenPoint.Y * cosinus;

            // The cast truncates toward zero, so corners can be off by up to one pixel.
            givenPoint.X = (int)(preX + rotationPoint.X);
            givenPoint.Y = (int)(preY + rotationPoint.Y);

            return givenPoint;
        }


        /// <summary>
        /// Generates a bouding Box of an image after the rotation
        /// </summary>
        /// <param name="img">Input Image</param>
        /// <param name="matrix">Rotation Matrix</param>
        private Rectangle boundingBox(Image img, Matrix matrix)
        {
            GraphicsUnit g = GraphicsUnit.World;
            Rectangle baseBox = Rectangle.Ceiling(img.GetBounds(ref g));
            Point topLeftPoint = new Point(baseBox.Left, baseBox.Top);
            Point topRightPoint = new Point(baseBox.Right, baseBox.Top);
            Point bottomRightPoint = new Point(baseBox.Right, baseBox.Bottom);
            Point bottomLeftPoint = new Point(baseBox.Left, baseBox.Bottom);

            GraphicsPath gp = new GraphicsPath(
                new[] {
        topLeftPoint,
        topRightPoint,
        bottomRightPoint,
        bottomLeftPoint
    },
                new byte[] {
        (byte)PathPointType.Start,
        (byte)PathPointType.Line,
        (byte)PathPointType.Line,
        (byte)PathPointType.Line
    }
                );

            // Transform our path which in turn transforms our bounding box
            gp.Transform(matrix);
            // Rounding to whole pixels can make the box one pixel larger or smaller than the exact
            // rotated shape.
            return Rectangle.Round(gp.GetBounds());
        }


        /// <summary>
        /// Updates the stored Position of Sprite according to Update and given Time elapsed
        /// </summary>
        /// <param name="timeSinceLastCall">Interval Time (for optimal synchronization between different FPS Rates)</param>
        /// <returns>Idea for later: In Case behind the prefered Refreshrate a value is given to let user know</returns>
        public virtual int Update(TimeSpan timeSinceLastCall)
        {
            PointF newPosition = new PointF();
            // TimeSpan.Milliseconds is only the 0 to 999 millisecond part, so a gap of 1.2 s
            // counts as 200 ms; for example 30 ms gives a factor of 0.5.
            float timeInterval = (float)timeSinceLastCall.Milliseconds / refTimeInMilli;

            float xStep = Direction.X * MoveSpeedMultiplicator * timeInterval;
            float yStep = Direction.Y * MoveSpeedMultiplicator * timeInterval;

            newPosition.X = Position.X + xStep;
            newPosition.Y = Position.Y + yStep;
            Position = newPosition;
            // Returns 2 above 66 ms, 1 above 50 ms, otherwise 0, judged on the same millisecond
            // part.
            if (timeSinceLastCall.Milliseconds > 66)
            {
                return 2;
            }
            if (timeSinceLastCall.Milliseconds > 50)
            {
                return 1;
            }
            return 0;
        }
    }
}
