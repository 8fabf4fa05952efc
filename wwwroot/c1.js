// C1 Blazor controls: the JavaScript the components call through IJSRuntime.
// Served as _content/C1.Blazor/c1.js; the host page loads it before Blazor starts.
(function () {
    'use strict';
    var C1 = window.C1 = window.C1 || {};

    // ---- Core ----
    C1.Core = C1.Core || {};

    // Complements: JS objects an init function attaches to an element; C# keeps the returned id and calls
    // their methods through C1.Core.invokeMethod(element, id, methodName, ...args).
    var complements = {};
    var nextComplementId = 1;

    // Registers a complement object and returns its id. A complement may have a dispose() method.
    C1.Core.addComplement = function (complement) {
        var id = 'c1c' + (nextComplementId++);
        complements[id] = complement;
        return id;
    };

    // Forgets a complement (calling its dispose() method when it has one).
    C1.Core.removeComplement = function (id) {
        var complement = complements[id];
        delete complements[id];
        if (complement && typeof complement.dispose === 'function') {
            complement.dispose();
        }
    };

    C1.Core.invokeMethod = function (element, complementId, methodName) {
        var complement = complements[complementId];
        if (!complement || typeof complement[methodName] !== 'function') {
            return null;
        }
        var args = Array.prototype.slice.call(arguments, 3);
        return complement[methodName].apply(complement, args);
    };

    C1.Core.initC1HtmlButton = function (button, dotNetRef) {
        button.addEventListener('click', function (e) {
            if (button.disabled) {
                return;
            }
            dotNetRef.invokeMethodAsync('OnButtonClickAsync', e.ctrlKey, e.shiftKey, e.altKey, e.metaKey);
        });
        return '';
    };

    C1.Core.focus = function (element, preventScroll) {
        if (!element || typeof element.focus !== 'function') {
            return false;
        }
        element.focus({ preventScroll: !!preventScroll });
        return document.activeElement === element;
    };

    C1.Core.clipboardHasText = async function () {
        try {
            var text = await navigator.clipboard.readText();
            return !!text;
        } catch (e) {
            return false;
        }
    };

    C1.Core.clipboardGetText = async function () {
        try {
            return await navigator.clipboard.readText();
        } catch (e) {
            return '';
        }
    };

    C1.Core.clipboardSetText = async function (text) {
        try {
            await navigator.clipboard.writeText(text || '');
        } catch (e) {
            // the browser refused (no focus or no permission): nothing is written
        }
    };

    // ---- Core controls ----

    // Key name as C1.Blazor.Core.KeyboardEx.GetKey gives it (the physical key code, numeric keypad +, - and Enter renamed).
    function keyName(e) {
        switch (e.code) {
            case 'NumpadAdd': return 'Add';
            case 'NumpadSubtract': return 'Subtract';
            case 'NumpadEnter': return 'Enter';
            case '': case undefined: return e.key === ' ' ? 'Space' : e.key;
            default: return e.code;
        }
    }

    function isEditable(el) {
        return !!el && (el.isContentEditable || el.tagName === 'TEXTAREA' ||
            (el.tagName === 'INPUT' && !/^(checkbox|radio|button|submit|reset|image|file|range|color)$/i.test(el.type)));
    }

    function hasTextSelection(el) {
        if (isEditable(el) && typeof el.selectionStart === 'number') {
            return el.selectionEnd > el.selectionStart;
        }
        var selection = window.getSelection();
        return !!selection && !selection.isCollapsed && selection.toString().length > 0;
    }

    // What the browser does with the key by itself: "copy", "cut", "paste", "selectAll", or '' when nothing.
    function browserAction(e) {
        if (e.type !== 'keydown' || !(e.ctrlKey || e.metaKey) || e.altKey) {
            return '';
        }
        var target = e.target;
        switch (e.code) {
            case 'KeyC': return hasTextSelection(target) ? 'copy' : '';
            case 'KeyX': return isEditable(target) && hasTextSelection(target) ? 'cut' : '';
            case 'KeyV': return isEditable(target) ? 'paste' : '';
            case 'KeyA': return isEditable(target) ? 'selectAll' : '';
            default: return '';
        }
    }

    function scrollState(el) {
        return [el.scrollLeft, el.scrollTop, el.clientWidth, el.clientHeight];
    }

    // Scroll viewer: reports resizes and scrolls as [left, top, width, height], passes keys with their event phase and
    // browser action, and prevents the browser's behaviour for the listed keys outside editable elements.
    C1.Core.initScrollViewer = function (el, dotNetRef, preventKeys) {
        var state = { keys: preventKeys || [], frame: 0 };
        state.onScroll = function () {
            if (!state.frame) {
                state.frame = requestAnimationFrame(function () {
                    state.frame = 0;
                    dotNetRef.invokeMethodAsync('OnViewChanged', scrollState(el)).catch(function () { });
                });
            }
        };
        state.onKey = function (e) {
            var name = keyName(e);
            var action = browserAction(e);
            if (e.type === 'keydown' && state.keys.indexOf(name) >= 0 && !isEditable(e.target)) {
                e.preventDefault();
            }
            dotNetRef.invokeMethodAsync('OnKey', e.type, e.key, e.code, e.location, e.repeat,
                e.ctrlKey, e.shiftKey, e.altKey, e.metaKey, e.eventPhase, action).catch(function () { });
        };
        state.observer = new ResizeObserver(function () {
            dotNetRef.invokeMethodAsync('OnSizeChanged', scrollState(el)).catch(function () { });
        });
        el.addEventListener('scroll', state.onScroll, { passive: true });
        el.addEventListener('keydown', state.onKey);
        el.addEventListener('keyup', state.onKey);
        state.observer.observe(el);
        el._c1ScrollViewer = state;
        return scrollState(el);
    };

    C1.Core.scrollViewerSetPreventKeys = function (el, keys) {
        if (el && el._c1ScrollViewer) {
            el._c1ScrollViewer.keys = keys || [];
        }
    };

    C1.Core.scrollViewerChangeView = function (el, left, top) {
        if (!el) {
            return null;
        }
        var options = { behavior: 'instant' };
        if (left !== null && left !== undefined) {
            options.left = left;
        }
        if (top !== null && top !== undefined) {
            options.top = top;
        }
        el.scrollTo(options);
        return scrollState(el);
    };

    // Scrolls the least needed to bring the rectangle (content coordinates) into view.
    C1.Core.scrollViewerScrollIntoView = function (el, left, top, width, height) {
        if (!el) {
            return null;
        }
        function nearest(offset, viewport, start, size) {
            if (start < offset) {
                return start;
            }
            if (start + size > offset + viewport) {
                return Math.min(start, start + size - viewport);
            }
            return offset;
        }
        return C1.Core.scrollViewerChangeView(el,
            nearest(el.scrollLeft, el.clientWidth, left, width),
            nearest(el.scrollTop, el.clientHeight, top, height));
    };

    C1.Core.disposeScrollViewer = function (el) {
        var state = el && el._c1ScrollViewer;
        if (!state) {
            return;
        }
        state.observer.disconnect();
        el.removeEventListener('scroll', state.onScroll);
        el.removeEventListener('keydown', state.onKey);
        el.removeEventListener('keyup', state.onKey);
        if (state.frame) {
            cancelAnimationFrame(state.frame);
        }
        delete el._c1ScrollViewer;
    };

    // Whether the nearest sibling of the target's own kind (the next one, else the previous one) is stacked above or
    // below it: the target is an item of a vertical list.
    function inColumn(target, r) {
        function sameKind(s) {
            return s.tagName === target.tagName && !!target.classList[0] && s.classList[0] === target.classList[0];
        }
        var s = target.nextElementSibling;
        while (s && !sameKind(s)) {
            s = s.nextElementSibling;
        }
        if (!s) {
            s = target.previousElementSibling;
            while (s && !sameKind(s)) {
                s = s.previousElementSibling;
            }
        }
        if (!s) {
            return false;
        }
        var sr = s.getBoundingClientRect();
        return Math.abs(sr.left - r.left) < 1 && sr.top !== r.top;
    }

    // Popup: the host is position:fixed; it is placed below its target (to the right of it when the target is inside another
    // popup or is an item of a vertical list), on the other side when there is no room, and kept inside the window.
    function placePopup(host, targetId) {
        var target = targetId ? document.getElementById(targetId) : null;
        if (!target) {
            return;
        }
        var r = target.getBoundingClientRect();
        var w = host.offsetWidth, h = host.offsetHeight;
        var vw = document.documentElement.clientWidth, vh = document.documentElement.clientHeight;
        var left, top;
        if (target.parentElement && target.parentElement.closest('.c1-popup-host') || inColumn(target, r)) {
            left = r.right + w > vw && r.left - w >= 0 ? r.left - w : r.right;
            top = Math.max(0, Math.min(r.top, vh - h));
        } else {
            top = r.bottom + h > vh && r.top - h >= 0 ? r.top - h : r.bottom;
            left = Math.max(0, Math.min(r.left, vw - w));
        }
        host.style.left = left + 'px';
        host.style.top = top + 'px';
    }

    function insideTarget(node, targetId) {
        var target = targetId ? document.getElementById(targetId) : null;
        return !!target && target.contains(node);
    }

    C1.Core.initPopup = function (host, dotNetRef, targetId, openTrigger, closeTrigger) {
        var state = { open: false, targetId: targetId, timer: 0, restoreFocus: null };
        function trigger(isOpen) {
            dotNetRef.invokeMethodAsync('OnTrigger', isOpen).catch(function () { });
        }
        state.onDocumentClick = function (e) {
            var inTarget = insideTarget(e.target, state.targetId);
            if (!state.open && openTrigger === 'Click' && inTarget) {
                trigger(true);
            } else if (state.open && closeTrigger === 'Click' && !host.contains(e.target) &&
                (!inTarget || openTrigger === 'Click')) {
                trigger(false);
            }
        };
        state.onOver = function (e) {
            if (state.timer && (host.contains(e.target) || insideTarget(e.target, state.targetId))) {
                clearTimeout(state.timer);
                state.timer = 0;
            }
        };
        state.onOut = function (e) {
            var to = e.relatedTarget;
            if (!state.open || closeTrigger !== 'MouseLeave' || state.timer ||
                !(host.contains(e.target) || insideTarget(e.target, state.targetId)) ||
                (to && (host.contains(to) || insideTarget(to, state.targetId)))) {
                return;
            }
            state.timer = setTimeout(function () {
                state.timer = 0;
                if (state.open) {
                    trigger(false);
                }
            }, 300);
        };
        state.onKey = function (e) {
            if (e.key === 'Escape' && state.open && closeTrigger !== 'Programmatic' &&
                (host.contains(e.target) || insideTarget(e.target, state.targetId))) {
                e.stopPropagation();
                trigger(false);
                var target = state.targetId ? document.getElementById(state.targetId) : null;
                if (target && typeof target.focus === 'function') {
                    target.focus({ preventScroll: true });
                }
            }
        };
        state.onViewport = function () {
            if (state.open && !state.fixedPosition) {
                placePopup(host, state.targetId);
            }
        };
        document.addEventListener('click', state.onDocumentClick, true);
        document.addEventListener('mouseover', state.onOver, true);
        document.addEventListener('mouseout', state.onOut, true);
        document.addEventListener('keydown', state.onKey);
        window.addEventListener('resize', state.onViewport);
        window.addEventListener('scroll', state.onViewport, true);
        host._c1Popup = state;
        return '';
    };

    // Shows the (already rendered) popup: places it unless its position is given, and focuses it when it is focusable.
    C1.Core.openPopup = function (host, targetId, isPosUpdated) {
        var state = host && host._c1Popup;
        if (!state) {
            return;
        }
        state.open = true;
        state.targetId = targetId;
        state.fixedPosition = !!isPosUpdated;
        if (!isPosUpdated) {
            placePopup(host, targetId);
        }
        host.setAttribute('data-c1-placed', '');
        var popup = host.firstElementChild;
        if (popup && popup.tabIndex >= 0 && popup.hasAttribute('tabindex')) {
            popup.focus({ preventScroll: true });
        }
    };

    C1.Core.closePopup = function (host) {
        var state = host && host._c1Popup;
        if (state) {
            state.open = false;
            host.removeAttribute('data-c1-placed');
            if (state.timer) {
                clearTimeout(state.timer);
                state.timer = 0;
            }
        }
    };

    C1.Core.disposePopup = function (host) {
        var state = host && host._c1Popup;
        if (!state) {
            return;
        }
        C1.Core.closePopup(host);
        document.removeEventListener('click', state.onDocumentClick, true);
        document.removeEventListener('mouseover', state.onOver, true);
        document.removeEventListener('mouseout', state.onOut, true);
        document.removeEventListener('keydown', state.onKey);
        window.removeEventListener('resize', state.onViewport);
        window.removeEventListener('scroll', state.onViewport, true);
        delete host._c1Popup;
    };

    // ---- Input ----
    C1.Input = C1.Input || {};

    // Selects the characters start..end of an input (end < 0: up to the end of its text).
    C1.Input.select = function (input, start, end) {
        if (!input || typeof input.setSelectionRange !== 'function') {
            return;
        }
        var length = (input.value || '').length;
        input.setSelectionRange(Math.min(start, length), end < 0 ? length : Math.min(end, length));
    };

    // Places an open drop-down's popup under its control (above it when there is no room below),
    // at least as wide as the control and kept inside the window.
    function placeDropDownPopup(root, state) {
        var popup = state.popup;
        if (!popup || !popup.isConnected || !root.isConnected) {
            return;
        }
        var anchor = root.getBoundingClientRect();
        popup.style.minWidth = anchor.width + 'px';
        var size = popup.getBoundingClientRect();
        var viewWidth = document.documentElement.clientWidth;
        var viewHeight = document.documentElement.clientHeight;
        var top = anchor.bottom;
        if (top + size.height > viewHeight && anchor.top - size.height >= 0) {
            top = anchor.top - size.height;
        }
        var left = anchor.left;
        if (left + size.width > viewWidth) {
            left = Math.max(0, viewWidth - size.width);
        }
        popup.style.top = top + 'px';
        popup.style.left = left + 'px';
        popup.style.visibility = 'visible';
    }

    // Starts watching an open drop-down: a pointer press outside the control and its popup calls
    // OnOutsideClick; the popup follows the control when the window is resized or scrolled
    // ('flow': when any of its containers scrolls).
    C1.Input.openDropDown = function (root, popup, strategy, reference) {
        if (!root) {
            return;
        }
        C1.Input.closeDropDown(root);
        var state = { popup: popup, reference: reference, flow: strategy === 'flow' };
        state.onPointerDown = function (e) {
            var path = e.composedPath ? e.composedPath() : [];
            if (path.indexOf(root) >= 0 || root.contains(e.target) || (state.popup && state.popup.contains(e.target))) {
                return;
            }
            state.reference.invokeMethodAsync('OnOutsideClick');
        };
        state.onMove = function () {
            placeDropDownPopup(root, state);
        };
        document.addEventListener('pointerdown', state.onPointerDown, true);
        window.addEventListener('resize', state.onMove);
        window.addEventListener('scroll', state.onMove, state.flow);
        root._c1DropDown = state;
        placeDropDownPopup(root, state);
    };

    // Places the popup again (after a render changed it).
    C1.Input.placeDropDown = function (root, popup) {
        var state = root && root._c1DropDown;
        if (state) {
            if (popup) {
                state.popup = popup;
            }
            placeDropDownPopup(root, state);
        }
    };

    // Stops watching a drop-down that closed.
    C1.Input.closeDropDown = function (root) {
        var state = root && root._c1DropDown;
        if (!state) {
            return;
        }
        document.removeEventListener('pointerdown', state.onPointerDown, true);
        window.removeEventListener('resize', state.onMove);
        window.removeEventListener('scroll', state.onMove, state.flow);
        delete root._c1DropDown;
    };

    // ---- Calendar ----
    C1.C1Calendar = C1.C1Calendar || {};

    // Forwards the keyboard and focus events of a calendar (its root element) to its C1CalendarReference:
    // keydown moves the highlighted day, keyup selects it, leaving the calendar removes the highlight.
    // Returns the id of the complement that answers "presentRequested" (the Today button).
    C1.C1Calendar.initC1Calendar = function (element, dotNetRef) {
        var arrows = { ArrowUp: true, ArrowDown: true, ArrowLeft: true, ArrowRight: true };
        var send = function (method, e) {
            dotNetRef.invokeMethodAsync(method, e.key || '', e.code || '', e.ctrlKey, e.shiftKey, e.altKey, e.metaKey)
                .catch(function () { });
        };
        var onKeyDown = function (e) {
            if (arrows[e.key] && !e.ctrlKey) {
                e.preventDefault();
            }
            send('OnKeyDown', e);
        };
        var onKeyUp = function (e) {
            send('OnKeyUp', e);
        };
        var onFocusOut = function (e) {
            if (e.relatedTarget && element.contains(e.relatedTarget)) {
                return;
            }
            dotNetRef.invokeMethodAsync('OnFocusOut').catch(function () { });
        };
        element.addEventListener('keydown', onKeyDown);
        element.addEventListener('keyup', onKeyUp);
        element.addEventListener('focusout', onFocusOut);
        return C1.Core.addComplement({
            presentRequested: function () {
                element.focus({ preventScroll: true });
            },
            dispose: function () {
                element.removeEventListener('keydown', onKeyDown);
                element.removeEventListener('keyup', onKeyUp);
                element.removeEventListener('focusout', onFocusOut);
            }
        });
    };

    // ---- ListView ----

    // ---- Menu ----
    C1.Menu = C1.Menu || {};

    // Forwards the mouse of a menu item (its root element) to its MenuItemView: OnMouseEnter, OnMouseLeave,
    // OnClick(json of the MouseEventArgs).
    C1.Menu.initMenuItemView = function (element, dotNetRef) {
        var call = function (method, arg) {
            var p = arg === undefined ? dotNetRef.invokeMethodAsync(method) : dotNetRef.invokeMethodAsync(method, arg);
            p.catch(function () { });
        };
        element.addEventListener('mouseenter', function () { call('OnMouseEnter'); });
        element.addEventListener('mouseleave', function () { call('OnMouseLeave'); });
        element.addEventListener('click', function (e) {
            call('OnClick', JSON.stringify({
                type: e.type, detail: e.detail, button: e.button, buttons: e.buttons,
                screenX: e.screenX, screenY: e.screenY, clientX: e.clientX, clientY: e.clientY,
                offsetX: e.offsetX, offsetY: e.offsetY, pageX: e.pageX, pageY: e.pageY,
                ctrlKey: e.ctrlKey, shiftKey: e.shiftKey, altKey: e.altKey, metaKey: e.metaKey
            }));
        });
        return '';
    };

    // Shows a context menu (its fixed-position root element) under the element matching the selector,
    // kept inside the window, and reports a mouse press outside it (OnOutsideClick). Returns the complement id.
    C1.Menu.initContextMenu = function (element, query, dotNetRef) {
        var target = query ? document.querySelector(query) : null;
        var r = target ? target.getBoundingClientRect() : { left: 0, top: 0, bottom: 0 };
        var left = Math.max(0, Math.min(r.left, window.innerWidth - element.offsetWidth));
        var top = r.bottom + element.offsetHeight > window.innerHeight ? Math.max(0, r.top - element.offsetHeight) : r.bottom;
        element.style.left = left + 'px';
        element.style.top = top + 'px';
        element.style.visibility = 'visible';
        var panel = element.querySelector('.c1-menu');
        if (panel) {
            // the keys reach the menu's key handlers while it has the focus
            if (!panel.hasAttribute('tabindex')) {
                panel.tabIndex = -1;
            }
            panel.focus({ preventScroll: true });
        }
        var onDown = function (e) {
            if (!element.contains(e.target)) {
                dotNetRef.invokeMethodAsync('OnOutsideClick').catch(function () { });
            }
        };
        document.addEventListener('mousedown', onDown, true);
        return C1.Core.addComplement({
            dispose: function () {
                document.removeEventListener('mousedown', onDown, true);
            }
        });
    };

    // ---- Grid ----
    C1.Grid = C1.Grid || {};

    // FlexGrid: Ctrl+X/C/V are handled by the grid through the clipboard API, so the hidden input that receives
    // the typed text must not also receive the pasted text (it would start editing the cell with it).
    C1.Grid.initFlexGrid = function (id) {
        var root = document.querySelector('.' + id);
        if (!root) {
            return;
        }
        root.addEventListener('paste', function (e) {
            if (e.target && e.target.classList && e.target.classList.contains('c1-grid-input')) {
                e.preventDefault();
            }
        });
    };

    // FlexGrid column header and summary cells: shows the options button of the cell according to the visibility
    // ('Visible' always, 'MouseOver'/'Auto' while the pointer is over the cell, 'Collapsed' never) or while its menu is open.
    // Returns the id of a complement with invalidateOptionsMenuVisibilityBehaviour(visibility, isOpen) and dispose.
    C1.Grid.initInstanceGridColumnHeaderCell = function (element, visibility, isOpen) {
        var state = { visibility: visibility, isOpen: !!isOpen, hover: false };
        var cell = element && element.parentElement ? (element.closest('[row-index]') || element.parentElement) : null;

        function update() {
            if (!element || !element.style) {
                return;
            }
            var show = state.visibility === 'Visible' || state.isOpen ||
                ((state.visibility === 'MouseOver' || state.visibility === 'Auto') && state.hover);
            element.style.visibility = show ? 'visible' : 'hidden';
        }

        function enter() {
            state.hover = true;
            update();
        }

        function leave() {
            state.hover = false;
            update();
        }

        if (cell) {
            cell.addEventListener('mouseenter', enter);
            cell.addEventListener('mouseleave', leave);
        }
        update();

        return C1.Core.addComplement({
            invalidateOptionsMenuVisibilityBehaviour: function (newVisibility, newIsOpen) {
                state.visibility = newVisibility;
                state.isOpen = !!newIsOpen;
                update();
            },
            dispose: function () {
                if (cell) {
                    cell.removeEventListener('mouseenter', enter);
                    cell.removeEventListener('mouseleave', leave);
                }
            }
        });
    };

    // C1GridControl: routes keys pressed in the grid and taps on cells (elements with row-index/col-index) to .NET,
    // keeps the focus on the hidden input that captures typed text, and moves that text into a cell editor.
    // Returns the id of a complement with isRtl, setTabCycle, transferFocus, clearInput and dispose.
    C1.Grid.initGridControl = function (root, input, dotNetRef, tabCycle) {
        var navigationKeys = ['ArrowLeft', 'ArrowRight', 'ArrowUp', 'ArrowDown', 'PageUp', 'PageDown', 'Home', 'End', 'Enter', 'Escape', 'F2'];
        // typed: the texts typed for editors still opening, each ended by Enter or Tab (the input holds the last one)
        var state = { tabCycle: !!tabCycle, longPressTimer: 0, longPressed: false, typed: [] };

        function isEditable(el) {
            return !!el && el !== input && (el.isContentEditable || /^(INPUT|TEXTAREA|SELECT)$/.test(el.tagName));
        }

        function cellOf(el) {
            for (; el && el !== root; el = el.parentElement) {
                if (el.hasAttribute && el.hasAttribute('row-index') && el.hasAttribute('col-index')) {
                    return el;
                }
            }
            return null;
        }

        // focuses the first focusable element after (or before) the grid, as Tab would from its last (or first) cell
        function focusOutside(backwards) {
            var all = Array.prototype.filter.call(document.querySelectorAll('a[href],button,input,select,textarea,[tabindex]'), function (el) {
                return el.tabIndex >= 0 && !el.disabled && el.offsetParent !== null && !root.contains(el);
            });
            var following = all.filter(function (el) {
                return !!(root.compareDocumentPosition(el) & Node.DOCUMENT_POSITION_FOLLOWING);
            });
            var target = backwards ? all.filter(function (el) { return following.indexOf(el) < 0; }).pop() : following[0];
            if (target) {
                target.focus();
            }
        }

        function onKeyDown(e) {
            var own = e.target === input || e.target === root;
            if (own && (e.key === 'Enter' || e.key === 'Tab') && input.value) {
                // the text typed so far goes into the editor the key commits, the text after it into the next one
                state.typed.push(input.value);
                input.value = '';
            }
            if (e.key === 'Tab' ? state.tabCycle : own && (navigationKeys.indexOf(e.key) >= 0 || ((e.ctrlKey || e.metaKey) && (e.key === 'a' || e.key === 'A')))) {
                e.preventDefault();
            }
            if (!own && e.key === ' ' && e.target.getAttribute('role') === 'checkbox') {
                e.preventDefault(); // Space toggles a check box editor without scrolling the grid
            }
            if (!own && e.key !== 'Tab' && e.key !== 'Enter' && e.key !== 'Escape') {
                return; // keys of an editor stay in the editor
            }
            if (!own && e.target.closest && e.target.closest('[edit]')) {
                input.focus({ preventScroll: true }); // the key ends the edit: what is typed next is for the grid
            }
            var key = e.key, shift = e.shiftKey;
            dotNetRef.invokeMethodAsync('OnKeyDown', e.key, e.code, e.ctrlKey, e.shiftKey, e.altKey, e.metaKey, e.repeat, own ? 2 : 3)
                .then(function (handled) {
                    if (!handled && key === 'Tab' && own && state.tabCycle) {
                        focusOutside(shift);
                    }
                }, function () { });
        }

        function send(kind, e) {
            var cell = cellOf(e.target);
            if (!cell || e.c1NoGridTap || (cell.hasAttribute('edit') && e.target !== cell)) {
                return;
            }
            dotNetRef.invokeMethodAsync('OnCellPointer', kind, parseInt(cell.getAttribute('row-index'), 10), parseInt(cell.getAttribute('col-index'), 10),
                e.pointerType || 'mouse', e.button || 0, e.buttons || 0, e.ctrlKey, e.shiftKey, e.altKey, e.metaKey).catch(function () { });
        }

        // the text typed for the editor that opens now: the oldest one ended by Enter or Tab, else the input's
        function takeTyped() {
            if (state.typed.length) {
                return state.typed.shift();
            }
            var text = input.value;
            input.value = '';
            return text;
        }

        function cancelLongPress() {
            clearTimeout(state.longPressTimer);
        }

        // reports the cell under the mouse when it changes ('hover' with -1, -1 when the mouse left the cells)
        function hover(cell, e) {
            var row = cell ? parseInt(cell.getAttribute('row-index'), 10) : -1, column = cell ? parseInt(cell.getAttribute('col-index'), 10) : -1;
            if (row + ',' + column !== state.hover) {
                state.hover = row + ',' + column;
                dotNetRef.invokeMethodAsync('OnCellPointer', 'hover', row, column, e.pointerType || 'mouse', 0, e.buttons || 0, e.ctrlKey, e.shiftKey, e.altKey, e.metaKey).catch(function () { });
            }
        }

        var handlers = {
            keydown: onKeyDown,
            click: function (e) {
                if (state.longPressed) {
                    state.longPressed = false;
                    return;
                }
                send('tap', e);
            },
            dblclick: function (e) { send('doubletap', e); },
            contextmenu: function (e) {
                if (cellOf(e.target) && !isEditable(e.target)) {
                    e.preventDefault();
                    send('tap', e);
                }
            },
            pointerdown: function (e) {
                if (!isEditable(e.target)) {
                    // clicking a cell keeps the keyboard focus in the grid
                    setTimeout(function () {
                        if (!isEditable(document.activeElement) || !root.contains(document.activeElement)) {
                            input.focus({ preventScroll: true });
                        }
                    }, 0);
                }
                if (e.pointerType === 'touch') {
                    cancelLongPress();
                    state.longPressTimer = setTimeout(function () {
                        state.longPressed = true;
                        send('longpress', e);
                    }, 600);
                }
            },
            pointerup: cancelLongPress,
            pointercancel: cancelLongPress,
            pointermove: function (e) {
                if (e.pointerType === 'touch') {
                    cancelLongPress();
                }
                hover(e.pointerType === 'touch' ? null : cellOf(e.target), e);
            },
            pointerleave: function (e) { hover(null, e); }
        };
        Object.keys(handlers).forEach(function (name) {
            root.addEventListener(name, handlers[name]);
        });

        return C1.Core.addComplement({
            isRtl: function () {
                return getComputedStyle(root).direction === 'rtl';
            },
            setTabCycle: function (value) {
                state.tabCycle = !!value;
            },
            // moves the typed text and the focus to the input of the cell editor
            transferFocus: function () {
                // when Enter or Tab followed the text, it commits the editor and the grid keeps the focus for the next text
                var keep = state.typed.length > 0;
                var text = takeTyped();
                var editor = root.querySelector('[edit] input, [edit] textarea');
                if (!editor) {
                    return;
                }
                if (!keep) {
                    editor.focus();
                }
                if (text) {
                    editor.value = text;
                    editor.dispatchEvent(new Event('input', { bubbles: true }));
                    editor.dispatchEvent(new Event('change', { bubbles: true }));
                }
                try {
                    editor.setSelectionRange(editor.value.length, editor.value.length);
                } catch (x) {
                    // some input types have no caret
                }
            },
            clearInput: function () {
                takeTyped();
            },
            dispose: function () {
                cancelLongPress();
                Object.keys(handlers).forEach(function (name) {
                    root.removeEventListener(name, handlers[name]);
                });
            }
        });
    };
    // FlexGrid: marks the taps on an element (a header's options button and menu) so that the grid does not handle them
    // (the events still bubble, Blazor's own handlers need them).
    C1.Grid.stopGridTaps = function (element) {
        if (!element || !element.addEventListener) {
            return;
        }
        ['click', 'dblclick', 'contextmenu'].forEach(function (name) {
            element.addEventListener(name, function (e) {
                e.c1NoGridTap = true;
            });
        });
    };
    // FlexGrid: drags the right border of a column header (the bottom border of a row header) to resize the column (row),
    // or the header itself to move the column (row). Calls dotNetRef.ResizeColumn(row, column, width), DropColumn(row, from, to),
    // ResizeRow(row, column, height) and DropRow(column, from, to) (global indexes) when the drag ends.
    C1.Grid.initGridManipulation = function (marker, gridId, dotNetRef) {
        var root = document.querySelector('.' + gridId);
        if (!root) {
            return '';
        }
        var EDGE = 6, state = null, suppressClick = false;

        function headerOf(el) {
            for (; el && el !== root; el = el.parentElement) {
                if (el.classList && (el.classList.contains('flexgrid-column-header') || el.classList.contains('flexgrid-row-header')) && el.hasAttribute('col-index')) {
                    return root.contains(el) ? el : null;
                }
            }
            return null;
        }

        function index(cell, name) {
            return parseInt(cell.getAttribute(name), 10);
        }

        function isRowHeader(cell) {
            return cell.classList.contains('flexgrid-row-header');
        }

        // near the right border of a column header, or the bottom border of a row header whose row can be resized
        function nearEdge(cell, e) {
            if (isRowHeader(cell)) {
                var bottom = cell.getBoundingClientRect().bottom;
                return cell.classList.contains('row-resizable') && e.clientY <= bottom + 1 && bottom - e.clientY <= EDGE && !/span\s+[2-9]/.test(cell.style.gridRow || '');
            }
            var right = cell.getBoundingClientRect().right;
            return e.clientX <= right + 1 && right - e.clientX <= EDGE && !/span\s+[2-9]/.test(cell.style.gridColumn || '');
        }

        function overlay(rect, css) {
            var el = document.createElement('div');
            el.className = css;
            el.style.position = 'fixed';
            el.style.left = rect.left + 'px';
            el.style.top = rect.top + 'px';
            el.style.width = rect.width + 'px';
            el.style.height = rect.height + 'px';
            document.body.appendChild(el);
            return el;
        }

        function onPointerDown(e) {
            var cell = e.button === 0 ? headerOf(e.target) : null;
            if (!cell || (!nearEdge(cell, e) && e.target.closest && e.target.closest('.column-header-options-container'))) {
                return;
            }
            var rect = cell.getBoundingClientRect(), rootRect = root.getBoundingClientRect(), rows = isRowHeader(cell);
            state = { cell: cell, rect: rect, x: e.clientX, y: e.clientY, row: index(cell, 'row-index'), col: index(cell, 'col-index'), rows: rows };
            if (nearEdge(cell, e)) {
                state.kind = 'resize';
                state.line = overlay(rows ? { left: rect.left, top: rect.bottom - 1, width: rootRect.right - rect.left, height: 2 }
                    : { left: rect.right - 1, top: rect.top, width: 2, height: rootRect.bottom - rect.top }, 'flexgrid-resize-line');
                e.preventDefault();
            } else if (cell.classList.contains(rows ? 'row-draggable' : 'column-draggable')) {
                state.kind = 'pending';
            } else {
                state = null;
                return;
            }
            document.addEventListener('pointermove', onDocumentMove);
            document.addEventListener('pointerup', onDocumentUp);
        }

        function dropTarget(e) {
            var target = headerOf(document.elementFromPoint(e.clientX, e.clientY));
            return target && isRowHeader(target) === state.rows && (state.rows ? index(target, 'col-index') === state.col : index(target, 'row-index') === state.row) ? target : null;
        }

        function onDocumentMove(e) {
            var dx = e.clientX - state.x, dy = e.clientY - state.y;
            if (state.kind === 'resize' && state.rows) {
                state.line.style.top = (state.rect.top + Math.max(10, state.rect.height + dy) - 1) + 'px';
            } else if (state.kind === 'resize') {
                state.line.style.left = (state.rect.left + Math.max(10, state.rect.width + dx) - 1) + 'px';
            } else if (state.kind === 'pending' && (Math.abs(dx) > 5 || Math.abs(dy) > 5)) {
                state.kind = 'drag';
                state.ghost = overlay(state.rect, 'flexgrid-drag-ghost');
                state.ghost.textContent = state.cell.textContent;
                state.marker = overlay(state.rows ? { left: state.rect.left, top: 0, width: state.rect.width, height: 2 }
                    : { left: 0, top: state.rect.top, width: 2, height: state.rect.height }, 'flexgrid-drop-marker');
            }
            if (state.kind === 'drag') {
                var from = state.rows ? state.row : state.col;
                state.ghost.style[state.rows ? 'top' : 'left'] = (state.rows ? state.rect.top + dy : state.rect.left + dx) + 'px';
                var target = dropTarget(e);
                state.target = target ? index(target, state.rows ? 'row-index' : 'col-index') : null;
                if (target) {
                    var r = target.getBoundingClientRect();
                    state.marker.style.display = '';
                    state.marker.style[state.rows ? 'top' : 'left'] = ((state.rows ? (state.target > from ? r.bottom : r.top) : (state.target > from ? r.right : r.left)) - 1) + 'px';
                } else {
                    state.marker.style.display = 'none';
                }
            }
        }

        function onDocumentUp(e) {
            document.removeEventListener('pointermove', onDocumentMove);
            document.removeEventListener('pointerup', onDocumentUp);
            var s = state;
            state = null;
            [s.line, s.ghost, s.marker].forEach(function (el) {
                if (el) {
                    el.remove();
                }
            });
            if (s.kind === 'resize' && s.rows) {
                dotNetRef.invokeMethodAsync('ResizeRow', s.row, s.col, Math.max(10, s.rect.height + e.clientY - s.y)).catch(function () { });
            } else if (s.kind === 'resize') {
                dotNetRef.invokeMethodAsync('ResizeColumn', s.row, s.col, Math.max(10, s.rect.width + e.clientX - s.x)).catch(function () { });
            } else if (s.kind === 'drag' && s.rows && s.target !== null && s.target !== undefined && s.target !== s.row) {
                dotNetRef.invokeMethodAsync('DropRow', s.col, s.row, s.target).catch(function () { });
            } else if (s.kind === 'drag' && s.target !== null && s.target !== undefined && s.target !== s.col) {
                dotNetRef.invokeMethodAsync('DropColumn', s.row, s.col, s.target).catch(function () { });
            }
            if (s.kind !== 'pending') {
                // the click that ends a drag is not a tap on the header (which would sort)
                suppressClick = true;
                setTimeout(function () { suppressClick = false; }, 0);
            }
        }

        function onPointerMove(e) {
            if (!state) {
                var cell = headerOf(e.target);
                root.style.cursor = cell && nearEdge(cell, e) ? (isRowHeader(cell) ? 'row-resize' : 'col-resize') : '';
                if (cell) {
                    // the header's own cursor (pointer, c1.css) hides the root's
                    cell.style.cursor = root.style.cursor;
                }
            }
        }

        function onClick(e) {
            if (suppressClick) {
                e.c1NoGridTap = true;
            }
        }

        root.addEventListener('pointerdown', onPointerDown);
        root.addEventListener('pointermove', onPointerMove);
        root.addEventListener('click', onClick, true);

        return C1.Core.addComplement({
            dispose: function () {
                root.removeEventListener('pointerdown', onPointerDown);
                root.removeEventListener('pointermove', onPointerMove);
                root.removeEventListener('click', onClick, true);
                if (state) {
                    onDocumentUp({ clientX: state.x, clientY: state.y });
                }
            }
        });
    };
})();
