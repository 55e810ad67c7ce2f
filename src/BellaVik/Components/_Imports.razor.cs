/*
 * Component class holding an injected JS runtime and an empty Execute.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace BellaVik.Components;

public class _Imports
{
    [Inject] private IJSRuntime JSRuntime { get; set; }

    protected void Execute()
    {
    }
}
