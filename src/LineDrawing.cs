/*
 * A BaseDrawing subclass that adds no behaviour of its own.
 */
using UnityEngine;

public class LineDrawing : BaseDrawing
{
    #region METHODS

    #endregion
}
