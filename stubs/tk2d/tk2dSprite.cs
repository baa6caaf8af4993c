// Stand-in for the 2D Toolkit package's tk2dSprite: a plain sprite; all its state is in
// tk2dBaseSprite.
public class tk2dSprite : tk2dBaseSprite
{
}
