/*
 * Holds the stroke and fill settings shared by the line, rectangle and ellipse graphics, which
 * read them when drawing. A new shape starts with a 1-unit black line and a white fill colour,
 * which is not used until Fill is set to true.
 */
using System;
using System.Drawing;

namespace Annotations
{
    [Serializable]
    public abstract class ShapeGraphic : GraphicObject
    {
        protected float m_lineWidth;

        protected Color m_lineColor;

        protected Color m_fillColor;

        protected bool m_fill;

        public ShapeGraphic()
        {
            m_lineWidth = 1f;
            m_lineColor = Color.Black;
            m_fillColor = Color.White;
            m_fill = false;
        }

        public virtual float LineWidth
        {
            get
            {
                return m_lineWidth;
            }
            set
            {
                // Rejects zero, negative values and NaN, since every comparison with NaN is false.
                // The previous width is left unchanged.
                if (value > 0f)
                    m_lineWidth = value;
                else
                    throw new ArgumentOutOfRangeException("LineWidth", "Line Width must be > 0");
            }
        }

        public virtual Color LineColor
        {
            get
            {
                return m_lineColor;
            }
            set
            {
                m_lineColor = value;
            }
        }

        public virtual bool Fill
        {
            get
            {
                return m_fill;
            }
            set
            {
                m_fill = value;
            }
        }

        public virtual Color FillColor
        {
            get
            {
                return m_fillColor;
            }
            set
            {
                m_fillColor = value;
            }
        }
    }
}
