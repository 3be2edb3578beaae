/*
 * Defines Grid, a row and column pair with value equality and row-major ordering, and Across, a
 * span between two Grids compared by its start and end.
 */
using UnityEngine;
using System;

#region Helper classes

// Represents a grid position
public struct Grid
{
    public int nRow;
    public int nCol;

    public Grid(int row, int col)
    {
        this.nRow = row;
        this.nCol = col;
    }

    /// <summary>
    /// Compares row and column; an object that isn't a Grid returns false.
    /// </summary>
    public override bool Equals(object other)
    {
        if (!(other is Grid))
            return false;

        Grid gridOther = (Grid)other;
        return gridOther.nRow == this.nRow && gridOther.nCol == this.nCol;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public static bool operator ==(Grid A, Grid B)
    {
        return A.Equals(B);
    }

    public static bool operator !=(Grid A, Grid B)
    {
        return !(A.Equals(B));
    }

    /// <summary>
    /// Row-major order: (1,5) &lt; (2,0) because the rows differ, and within one row the smaller
    /// column comes first. Equal grids are neither &lt; nor &gt;.
    /// </summary>
    public static bool operator <(Grid A, Grid other)
    {
        if (A.nRow != other.nRow)
            return A.nRow < other.nRow;

        if (A.nCol < other.nCol)
            return true;

        return false;
    }

    public static bool operator >(Grid A, Grid other)
    {
        if (A < other || A == other)
            return false;

        return true;
    }
};

// Represents a span between two grid positions
public class Across
{
    // Starting and ending grid spots
    public Grid startGrid;
    public Grid endGrid;

	public Across()
	{
		// Both ends start at (-1,-1) rather than the default (0,0).
		startGrid = new Grid (-1, -1);
		endGrid = new Grid (-1, -1);
	}

    public override bool Equals(object other)
    {
        if (!(other is Across))
            return false;

        Across acrossOther = other as Across;
        return acrossOther.startGrid == this.startGrid &&
            acrossOther.endGrid == this.endGrid;
    }

    public override int GetHashCode()
    {
        return startGrid.GetHashCode() * 31 + endGrid.GetHashCode();
    }

    public static bool operator ==(Across A, Across B)
    {
        // ReferenceEquals avoids calling this operator recursively. Two nulls are equal, and null
        // against a non-null value is not, because Equals returns false for null.
        if (ReferenceEquals(A, null))
            return ReferenceEquals(B, null);

        return A.Equals(B);
    }

    public static bool operator !=(Across A, Across B)
    {
        return !(A == B);
    }
};

#endregion
