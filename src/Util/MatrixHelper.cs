/*
 * Builds XNA matrices from Euler angles in degrees and from lists of 16 floats.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Lycoris.Util;

public static class MatrixHelper
{
    public static Matrix CreateRotationMatrix(Vector3 rotation)
    {
        // XNA multiplies row vectors, so the X rotation applies first, then Y, then Z.
        return Matrix.CreateRotationX(MathHelper.ToRadians(rotation.X)) * 
            Matrix.CreateRotationY(MathHelper.ToRadians(rotation.Y)) * 
            Matrix.CreateRotationZ(MathHelper.ToRadians(rotation.Z));
    }

    public static Matrix FromFloats(List<float> floats, bool columnsFirst = true)
    {
        // Columns-first reads the list column by column, so floats[0..3] become M11, M21, M31 and
        // M41; a list with fewer than 16 items throws.
        if (columnsFirst)
        {
            return new Matrix(floats[0], floats[4], floats[8], floats[12], floats[1], floats[5], floats[9],
                floats[13], floats[2], floats[6], floats[10], floats[14], floats[3], floats[7],
                floats[11], floats[15]);
        }

        return new Matrix(floats[0], floats[1], floats[2], floats[3], floats[4], floats[5], floats[6], floats[7],
            floats[8], floats[9], floats[10], floats[11], floats[12], floats[13], floats[14], floats[15]);
    }
}
