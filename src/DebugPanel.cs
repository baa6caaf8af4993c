using Rewired;
using JalreFen;

/*
 * Class to attach to debug panels
 * 
 * */

public class DebugPanel : SingletonInteractionFilter<DebugPanel>
{

}
