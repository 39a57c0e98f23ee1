/*
 * Wraps ProtectedLocalStorage so components can read, write and remove typed values under a key,
 * kept encrypted in the browser's local storage.
 */
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;

namespace GarreMex.LocalStorage;

public class BrowserStorageService
{
    private readonly ProtectedLocalStorage _protectedLocalStorage;

    public BrowserStorageService(ProtectedLocalStorage protectedLocalStorage)
    {
        _protectedLocalStorage = protectedLocalStorage;
    }

    public async Task<T?> GetFromStorage<T>(string key)
    {
        // A missing key leaves the result's Value unset, so the caller gets default(T).
        return (await _protectedLocalStorage.GetAsync<T>(key)).Value;
    }

    public async Task SaveToStorage<T>(string key, T value)
    {
        await _protectedLocalStorage.SetAsync(key, value!);
    }

    public async Task RemoveFromStorage(string key)
    {
        await _protectedLocalStorage.DeleteAsync(key);
    }
}
