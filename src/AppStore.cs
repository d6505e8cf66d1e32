// Tienda para la que se compila el juego; None (sin asignar) es la version de escritorio
public enum AppStore
{
    None,
    quabetix,
    Steam,
    Oculus,
    Unlocked,
    iOSAppStore,
    MacAppStore
}
