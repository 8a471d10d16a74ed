namespace ZalraLin.Core.Services
{
    // Marker: the platform head registers every concrete implementation of an interface deriving from it.
    public interface IService
    {
    }
}
