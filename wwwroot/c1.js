// C1 Blazor controls: the JavaScript the components call through IJSRuntime.
// Served as _content/C1.Blazor/c1.js; the host page loads it before Blazor starts.
(function () {
    'use strict';
    var C1 = window.C1 = window.C1 || {};

    // ---- Core ----
    C1.Core = C1.Core || {};

    // ---- Core controls ----

    // ---- Input ----
    C1.Input = C1.Input || {};

    // ---- Calendar ----
    C1.C1Calendar = C1.C1Calendar || {};

    // ---- ListView ----

    // ---- Menu ----
    C1.Menu = C1.Menu || {};

    // ---- Grid ----
    C1.Grid = C1.Grid || {};
})();
