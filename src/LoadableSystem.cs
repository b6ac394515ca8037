/// <summary>
/// A system that SystemLoader starts once every system it depends on has loaded.
/// </summary>
public interface LoadableSystem
{
    void StartLoad();
    bool IsLoaded();
    LoadableSystem[] GetDependencies();
}
