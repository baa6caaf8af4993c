/// <summary>
/// An interaction filter of which the scene has one, reachable through Instance.
/// </summary>
public class SingletonInteractionFilter<T> : UIInteractionFilter where T : UIInteractionFilter
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
            }
            return s_instance;
        }
    }
}
