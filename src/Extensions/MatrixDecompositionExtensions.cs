/*
 * Splits a WPF Matrix into scale, X skew, rotation and translation. ScaleX is the length of the
 * first row. ScaleY is the determinant divided by ScaleX, so a mirrored matrix gives a negative
 * ScaleY. A zero first row keeps only the translation.
 */
using System;
using System.Windows.Media;
using LannoDor.Entities;

namespace LannoDor.Extensions
{
    public static class MatrixDecompositionExtensions
    {
        /// <summary>
        /// The matrix as a scale, then a skew along X, then a rotation (degrees), then a
        /// translation; SkewY stays 0.
        /// </summary>
        public static TransformationInformation Decompose(this Matrix matrix)
        {
            var scaleX = Math.Sqrt(matrix.M11 * matrix.M11 + matrix.M12 * matrix.M12);
            if (scaleX == 0)
            {
                return new TransformationInformation { ScaleX = 0, ScaleY = 0, TranslateX = matrix.OffsetX, TranslateY = matrix.OffsetY };
            }

            // For a 90° rotation (M11 = 0, M12 = 1, M21 = -1, M22 = 0): scaleX = 1, scaleY = 1,
            // shear = 0, and the rotation is atan2(1, 0) = 90°.
            var scaleY = (matrix.M11 * matrix.M22 - matrix.M12 * matrix.M21) / scaleX;
            var shear = (matrix.M11 * matrix.M21 + matrix.M12 * matrix.M22) / scaleX;
            // SkewX is atan(shear / scaleY) in degrees, and 0 when scaleY is 0 to avoid dividing
            // by zero.
            return new TransformationInformation
            {
                TranslateX = matrix.OffsetX,
                TranslateY = matrix.OffsetY,
                ScaleX = scaleX,
                ScaleY = scaleY,
                SkewX = scaleY == 0 ? 0 : Math.Atan(shear / scaleY) * 180 / Math.PI,
                RotationAngle = Math.Atan2(matrix.M12, matrix.M11) * 180 / Math.PI
            };
        }
    }
}
