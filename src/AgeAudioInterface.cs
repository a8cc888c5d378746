/// <summary>
/// Abstract audio backend that AgeAudio calls through its static field; implementations play and
/// stop FMOD events and layered music by name.
/// </summary>
public abstract class AgeAudioInterface
{
    public abstract FMOD.Event PlaySound(Cyrotor.StaticString eventName);

    public abstract void StopSound(FMOD.Event fmodEvent, bool immediate);

    public abstract void PlayLayeredMusic(Cyrotor.StaticString layeredMusicDefinitionReference, Cyrotor.StaticString musicName, int priority);

    public abstract void StopLayeredMusic(Cyrotor.StaticString musicName);
}
