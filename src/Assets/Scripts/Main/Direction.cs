/// <summary>
/// Integer two-dimensional step with y growing downward, so up is (0,-1) and down is (0,1).
/// Arithmetic helpers and the turn properties build new values, while Reverse changes the value it
/// is called on.
/// </summary>
public struct Direction
{
    public int x;
    public int y;

    public Direction(int x, int y)
    {
        this.x = x;
        this.y = y;
    }

    /// <summary>
    /// Maps a Directions constant to its unit step; any value that matches none of the four cases
    /// gives (0,0).
    /// </summary>
    public Direction(int primaryDirection)
    {
        switch (primaryDirection)
        {
            case Directions.Up:
                this.x = 0;
                this.y = -1;
                break;

            case Directions.Left:
                this.x = -1;
                this.y = 0;
                break;

            case Directions.Right:
                this.x = 1;
                this.y = 0;
                break;

            case Directions.Down:
                this.y = 1;
                this.x = 0;
                break;

            default:
                this.y = 0;
                this.x = 0;
                break;
        }
    }

    public static Direction zero
    {
        get { return new Direction(0, 0); }
    }

    public static Direction up
    {
        get { return new Direction(0, -1); }
    }

    public static Direction down
    {
        get { return new Direction(0, 1); }
    }

    public static Direction left
    {
        get { return new Direction(-1, 0); }
    }

    public static Direction right
    {
        get { return new Direction(1, 0); }
    }

    public Direction Add(Direction d)
    {
        return new Direction(d.x + this.x, d.y + this.y);
    }

    public Direction Subtract(Direction d)
    {
        return new Direction(this.x - d.x, this.y - d.y);
    }

    /// <summary>
    /// Multiplies each axis separately, so (2,3) times (-1,1) gives (-2,3).
    /// </summary>
    public Direction Multiply(Direction d)
    {
        return new Direction(d.x * this.x, d.y * this.y);
    }

    public bool Equals(Direction d)
    {
        return d.x == x && d.y == y;
    }

    /// <summary>
    /// Negates in place, unlike Opposite, which returns a new value and leaves this one unchanged.
    /// </summary>
    public void Reverse()
    {
        x = -x;
        y = -y;
    }

    /// <summary>
    /// Rotates a quarter turn counter-clockwise on screen: right (1,0) gives up (0,-1), and up
    /// (0,-1) gives left (-1,0).
    /// </summary>
    public Direction LeftOf
    {
        get
        {
            var newX = (this.x != 0) ? -this.x : 0;
            var newY = this.y;

            return new Direction(newY, newX);
        }
    }

    /// <summary>
    /// Rotates a quarter turn clockwise on screen: up (0,-1) gives right (1,0), and right (1,0)
    /// gives down (0,1).
    /// </summary>
    public Direction RightOf
    {
        get
        {
            var newX = (this.y != 0) ? -this.y : 0;
            var newY = this.x;
            return new Direction(newX, newY);
        }
    }

    public Direction Opposite
    {
        get
        {
            var newX = (this.x != 0) ? -this.x : 0;
            var newY = (this.y != 0) ? -this.y : 0;

            return new Direction(newX, newY);
        }
    }

    public override string ToString()
    {
        return string.Format("({0},{1})", this.x, this.y);
    }

}
