/// <summary>
/// Holds an integer width and height pair, set by the constructor.
/// </summary>
public class Size
{
	public int cx;
	public int cy;

	public Size(int cx1, int cy1)
	{
		cx = cx1;
		cy = cy1;
	}
}
