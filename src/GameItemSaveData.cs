using System;

/// <summary>
/// A field item in a saved battle: its item table id and where it lies.
/// </summary>
[Serializable]
public class GameItemSaveData
{
	public int id;
	public Vector2Serialize position;
}
