/*
 * Keeps the signed-in user in browser storage under one key and exposes it as a claims-based
 * authentication state for Blazor. Login asks the user service for a user, stores one with a
 * positive id and raises the state-changed event. Logout deletes the entry and raises an anonymous
 * state. CurrentUser is refreshed both when the state is read from storage and by this provider's
 * own handler for the change event.
 */
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using GarreMex.Application.InputModels;
using GarreMex.Application.Interfaces;
using GarreMex.Domain.Entities;
using GarreMex.LocalStorage;

namespace GarreMex.Authentication;

public class CustomAuthStateProvider : AuthenticationStateProvider
{
    private const string AuthenticationType = "CustomAuth";
    private const string UserStorageKey = "user";

    private readonly BrowserStorageService _browserStorageService;
    private readonly IUserService _userService;

    public User CurrentUser { get; private set; } = new();

    public CustomAuthStateProvider(BrowserStorageService browserStorageService, IUserService userService)
    {
        _browserStorageService = browserStorageService;
        _userService = userService;
        // Subscribing here keeps CurrentUser in step with the notifications raised after login and
        // logout.
        AuthenticationStateChanged += CustomAuthStateProvider_AuthenticationStateChanged;
    }

    private async void CustomAuthStateProvider_AuthenticationStateChanged(Task<AuthenticationState> task)
    {
        AuthenticationState state = await task;
        if (state != null)
        {
            string? userIdStr = state.User.FindFirst(ClaimTypes.NameIdentifier)?.Value;
            // The id claim must parse as a positive ushort: "42" gives user 42, while "0", "abc"
            // or "70000" (above 65535) fall through to the empty user below.
            if (!string.IsNullOrEmpty(userIdStr) && ushort.TryParse(userIdStr, out ushort userId) && userId > 0)
            {
                CurrentUser = new User
                {
                    UserId = userId,
                    Name = state.User.FindFirst(ClaimTypes.Name)!.Value
                };
                return;
            }
        }

        CurrentUser = new User();
    }

    private AuthenticationState EmptyAuthState
    {
        get
        {
            // A principal with no identity is unauthenticated, so the visitor is treated as
            // anonymous.
            return new AuthenticationState(new ClaimsPrincipal());
        }
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {

        User? user = await _browserStorageService.GetFromStorage<User>(UserStorageKey);
        // A missing stored entry means no one is logged in.
        if (user is null)
        {
            CurrentUser = new User();
            return EmptyAuthState;
        }

        CurrentUser = user;
        return GenerateAuthState(user);
    }

    public async Task LoginAsync(LoginUser loginUser)
    {
        User user = await _userService.Login(loginUser);
        // A null result or an id of zero counts as a failed login: nothing is stored and no event
        // is raised, so the state is left unchanged.
        if(user != null && user.UserId > 0)
        {
            await _browserStorageService.SaveToStorage(UserStorageKey, user);
            AuthenticationState authState = GenerateAuthState(user);
            NotifyAuthenticationStateChanged(Task.FromResult(authState));
        }
    }

    public async Task LogoutAsync()
    {
        await _browserStorageService.RemoveFromStorage(UserStorageKey);
        NotifyAuthenticationStateChanged(Task.FromResult(EmptyAuthState));
    }

    private static AuthenticationState GenerateAuthState(User user)
    {
        // Giving the identity an authentication type makes it count as authenticated, and the
        // change handler reads these two claims back.
        return new AuthenticationState(new(new ClaimsIdentity(new List<Claim>
        {
            new(ClaimTypes.NameIdentifier, user.UserId.ToString()),
            new(ClaimTypes.Name, user.Name)
        }, AuthenticationType)));
    }
}
