/*
 * Holds a 2-D point as a radius and an angle in radians, taken as given or computed from x and y
 * with Sqrt and Atan2, and converts it back with toCartesian. For example, (3, 4, false) gives a
 * radius of 5 and an angle of about 0.927.
 */
using System;
using System.Drawing;

namespace NormeZo.Games
{
    class Polar2
    {
        private float _radius;
        private float _angle;

        public Polar2(float value1, float value2, bool isPolar)
        {
            if (isPolar)
            {
                _radius = value1;
                _angle = value2;


            }
            else
            {
                _radius = (float)Math.Sqrt(value1 * value1 + value2 * value2);
                // Atan2 gives angles from -π to π, measured from the positive x axis.
                _angle = (float)Math.Atan2(value2, value1);
            }

            
        }

        public PointF toCartesian()
        {
            return new PointF((float)(_radius * Math.Cos(_angle)),
                              (float)(_radius * Math.Sin(_angle)));
        }

        #region _radius
        public float getRadius()
        {
            return _radius;
        }
        public void setRadius(float value){
            // Zero and negative values are ignored, so the radius keeps its previous value.
            if (value > 0)
            {
                _radius = value;
            }
        }
        #endregion


        #region _angle
        public float getAngle()
        {
            return _angle;
        }
        public void setAngle(float value)
        {
            _angle = value;
        }       
        #endregion
    }
}
