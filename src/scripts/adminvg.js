/*
 * Client functions of adminvg.aspx. The server builds every screen inside UpdatePanel1 and calls
 * these functions from its markup and startup scripts; the contract is in client-script.md.
 * Everything shown to the user comes from the server's text tables (PageMethods.create_*_message).
 */

/* ---------- shared helpers ---------- */

var LIST_TYPES = [3, 4, 6, 9, 14];
var SEQUENCE_TYPES = [9, 104, 109];
var METRICS = ['waiting', 'agentsbusy', 'agav', 'avwa', 'sele', 'missed'];
var TIME_RE = /^(?:(?:0?[0-9]|1[0-2]):[0-5][0-9] [ap]m|(?:[01][0-9]|2[0-3]):[0-5][0-9])$/i;

var lastKeepAlive = 0;
var dragInfo = null;
var resizeBound = false;

function el(id) {
    return document.getElementById(id);
}

function val(id) {
    var e = el(id);
    return e ? String(e.value).trim() : '';
}

function setVal(id, v) {
    var e = el(id);
    if (e) {
        e.value = v;
    }
}

function txt(id) {
    var e = el(id);
    return e ? e.textContent.trim() : '';
}

function setTxt(id, s) {
    var e = el(id);
    if (e) {
        e.textContent = s;
    }
}

function isChecked(id) {
    var e = el(id);
    return !!(e && e.checked);
}

function uncheck(id) {
    var e = el(id);
    if (e) {
        e.checked = false;
    }
}

function toInt(s, def) {
    var n = parseInt(s, 10);
    return isNaN(n) ? def : n;
}

function isInt(s) {
    return /^[+-]?\d+$/.test(s) && Math.abs(parseInt(s, 10)) <= 2147483647;
}

function isShown(e) {
    return !!e && e.style.display !== 'none';
}

function setShown(e, on) {
    if (e) {
        e.style.display = on ? '' : 'none';
    }
}

// Disabled WebControls carry the disabled attribute plus class aspNetDisabled (check boxes on
// their wrapper span).
function setEnabled(e, on) {
    if (!e) {
        return;
    }
    e.disabled = !on;
    e.classList.toggle('aspNetDisabled', !on);
    if (on && e.parentNode && e.parentNode.tagName === 'SPAN') {
        e.parentNode.classList.remove('aspNetDisabled');
    }
}

function byPrefix(prefix) {
    return Array.prototype.slice.call(document.querySelectorAll('[id^="' + prefix + '"]'));
}

function pm(name, args, ok, fail) {
    var noop = function () {};
    if (!window.PageMethods || typeof window.PageMethods[name] !== 'function') {
        (fail || noop)();
        return;
    }
    window.PageMethods[name].apply(window.PageMethods, args.concat([ok || noop, fail || noop]));
}

// Refreshes the idle timer of the session at most once a minute during client-only work.
function keepAlive() {
    var now = Date.now();
    if (now - lastKeepAlive > 60000) {
        lastKeepAlive = now;
        pm('something_done', []);
    }
}

function postBack(target) {
    if (typeof window.__doPostBack === 'function') {
        window.__doPostBack(target, '');
    }
}

// Async postback that only makes Page_Load rebuild the screen from the hidden fields.
function refresh() {
    var b = el('CancelRef');
    if (b) {
        b.click();
    } else {
        setVal('Hiddenblock', String(Date.now()));
        postBack('Hiddenblock');
    }
}

function showMessage(text, isError) {
    var lab = el('erroradmin');
    if (lab) {
        lab.textContent = text;
        lab.className = isError ? 'erroradminmessage' : 'saveadminmessage';
    }
}

function showText(nr, isError, inject) {
    var done = function (text) {
        showMessage(text, isError);
    };
    if (inject === undefined) {
        pm('create_error_message', [nr], done);
    } else {
        pm('create_error_message_par', [nr, inject], done);
    }
}

// "0:<id>:<text>" or "-1:<message>".
function parseResult(res) {
    var s = res === null || res === undefined ? '' : String(res);
    var i = s.indexOf(':');
    var code = toInt(i < 0 ? s : s.slice(0, i), -1);
    var rest = i < 0 ? '' : s.slice(i + 1);
    var j = rest.indexOf(':');
    return { code: code, id: toInt(j < 0 ? rest : rest.slice(0, j), 0), msg: rest };
}

// Runs page method calls one after another; calls are [name, args] pairs.
function runCalls(calls, done) {
    var failed = 0;
    var next = function (i) {
        if (i >= calls.length) {
            done(failed);
            return;
        }
        pm(calls[i][0], calls[i][1], function (res) {
            if (typeof res === 'string' && res.indexOf('-1:') === 0) {
                failed++;
            }
            next(i + 1);
        }, function () {
            failed++;
            next(i + 1);
        });
    };
    next(0);
}

function compareText(a, b) {
    return String(a).localeCompare(String(b), undefined, { numeric: true, sensitivity: 'base' });
}

// Re-appends the given rows sorted; other rows of the same table section (the trailer) stay last.
function sortRows(rows, keyOf, dir) {
    if (!rows.length) {
        return;
    }
    var parent = rows[0].parentNode;
    var rest = Array.prototype.slice.call(parent.children).filter(function (r) {
        return rows.indexOf(r) < 0;
    });
    var sorted = rows.slice().sort(function (a, b) {
        var c = compareText(keyOf(a), keyOf(b));
        return dir === 'd' ? -c : c;
    });
    sorted.concat(rest).forEach(function (r) {
        parent.appendChild(r);
    });
}

// Sort state "<type>,<column>,<a|d>"; lists arrive sorted on column 2 ascending.
function parseSort(s, t) {
    var p = String(s || '').split(',');
    if (p.length === 3 && toInt(p[0], -1) === t) {
        return { t: t, col: toInt(p[1], 2), dir: p[2] === 'd' ? 'd' : 'a' };
    }
    return { t: t, col: 2, dir: 'a' };
}

function setArrows(prefix, t, mid, col, dir) {
    for (var c = 1; c <= 6; c++) {
        ['asc', 'desc'].forEach(function (kind) {
            var img = el(prefix + kind + '_' + t + '_' + mid + '_' + c);
            if (img) {
                var on = c === col && (kind === 'asc') === (dir === 'a');
                img.className = on ? 'headerimagerightvis' : 'headerimageright';
            }
        });
    }
}

/* ---------- admin lists (users 3, queues 4, reports 6, wallboards 9, call categories 14) ---------- */

function adminRows(t) {
    var table = el('admintable' + t);
    var re = new RegExp('^adminrow' + t + '_(\\d+)$');
    var out = [];
    if (table) {
        Array.prototype.forEach.call(table.rows, function (tr) {
            var m = re.exec(tr.id);
            if (m) {
                out.push({ tr: tr, i: m[1] });
            }
        });
    }
    return out;
}

function checkedAdminRows(t) {
    return adminRows(t).filter(function (x) {
        return isShown(x.tr) && isChecked('admincheck' + t + '_' + x.i);
    });
}

function applyAdminSort(t, col, dir) {
    var rows = adminRows(t);
    sortRows(rows.map(function (x) {
        return x.tr;
    }), function (tr) {
        var i = tr.id.split('_')[1];
        return txt('admincell' + t + '_' + i + '_' + col);
    }, dir);
    setArrows('admintabheaderimage', t, 0, col, dir);
}

/* ---------- double panels ---------- */

function genRows(side, t) {
    var table = el('gen' + side + 'tabdata_' + t);
    var re = new RegExp('^gen' + side + 'tabdatarow_' + t + '_(\\d+)$');
    var out = [];
    if (table) {
        Array.prototype.forEach.call(table.rows, function (tr) {
            var m = re.exec(tr.id);
            if (m && el('gen' + side + 'tabdatavarid1_' + t + '_' + m[1])) {
                out.push({ tr: tr, r: m[1] });
            }
        });
    }
    return out;
}

function gflag(side, name, t, r) {
    return txt('gen' + side + 'tabdatavar' + name + '_' + t + '_' + r) === '1';
}

function setGflag(side, name, t, r, on) {
    setTxt('gen' + side + 'tabdatavar' + name + '_' + t + '_' + r, on ? '1' : '0');
}

function trailerRow(t) {
    var table = el('genrtabdata_' + t);
    return table ? table.querySelector('tr.Dragizone') : null;
}

// A twin is shown when it is on its side (active) and passes the search and group filters.
function genShow(t, r) {
    var lOn = gflag('l', 'active', t, r) && gflag('l', 'search', t, r) && gflag('l', 'group', t, r);
    var rOn = gflag('r', 'active', t, r) && gflag('r', 'search', t, r);
    setShown(el('genltabdatarow_' + t + '_' + r), lOn);
    setShown(el('genrtabdatarow_' + t + '_' + r), rOn);
    setGflag('l', 'visible', t, r, lOn);
    setGflag('r', 'visible', t, r, rOn);
    if (!lOn) {
        uncheck('genltabdatacheck_' + t + '_' + r);
    }
    if (!rOn) {
        uncheck('genrtabdatacheck_' + t + '_' + r);
    }
}

function genMatch(side, t, r) {
    var s = val('gen' + side + 'searchbox_' + t).toLowerCase();
    var name = txt('gen' + side + 'tabdatacell_' + t + '_' + r + '_2').toLowerCase();
    setGflag(side, 'search', t, r, !s || name.indexOf(s) >= 0);
}

function moveRow(t, r, toRight) {
    setGflag('l', 'active', t, r, !toRight);
    setGflag('r', 'active', t, r, toRight);
    genMatch(toRight ? 'r' : 'l', t, r);
    uncheck('genltabdatacheck_' + t + '_' + r);
    uncheck('genrtabdatacheck_' + t + '_' + r);
    genShow(t, r);
}

// For sequence panels the right-hand order is the saved order, so a row placed there goes to
// the end unless it was dropped at a position.
function placeRight(t, r, before) {
    var tr = el('genrtabdatarow_' + t + '_' + r);
    var anchor = before || trailerRow(t);
    if (tr && anchor && anchor !== tr && anchor.parentNode === tr.parentNode) {
        tr.parentNode.insertBefore(tr, anchor);
    } else if (tr && !anchor) {
        tr.parentNode.appendChild(tr);
    }
}

function isSequence(t) {
    return SEQUENCE_TYPES.indexOf(t) >= 0;
}

// Page method calls that store the pending changes of double panel t for record id1.
function panelCalls(t, id1) {
    var calls = [];
    var seq = 0;
    genRows('r', t).forEach(function (x) {
        var r = x.r;
        var id2 = toInt(txt('genrtabdatavarid2_' + t + '_' + r), NaN);
        if (isNaN(id2)) {
            return;
        }
        var onRight = gflag('r', 'active', t, r);
        var added = onRight && gflag('r', 'new', t, r);
        var removed = !onRight && gflag('l', 'new', t, r);
        var drop = function (col) {
            return toInt(val('genrtabdatadrop_' + t + '_' + r + '_' + col), 0);
        };
        if (t === 3 || t === 4) {
            var mode = drop(4) * 100 + drop(3) * 2;
            var prio = drop(5);
            if (added) {
                calls.push(['add_and_update_in_doublepanel', [t, id1, id2, mode, prio]]);
            } else if (removed) {
                calls.push(['remove_in_doublepanel', [t, id1, id2]]);
            } else if (onRight && txt('genrtabdatavarupdate_' + t + '_' + r) === '1') {
                calls.push(['update_in_doublepanel', [t, id1, id2, mode, prio]]);
            }
        } else if (t === 6) {
            if (added) {
                calls.push(['add_in_doublepanel', [6, id1, id2, '', 0]]);
            } else if (removed) {
                calls.push(['remove_in_doublepanel', [6, id1, id2]]);
            }
        } else if (isSequence(t)) {
            if (onRight) {
                seq++;
                calls.push(['add_or_update_in_doublepanel_sequence', [t, id1, id2, seq]]);
            } else if (removed) {
                calls.push(['remove_in_doublepanel', [t, id1, id2]]);
            }
        } else if (t === 1) {
            if (added) {
                calls.push(['add_in_doublepanel', [1, id1, id2, val('skin1'), toInt(val('aftercall1'), 0)]]);
            } else if (removed) {
                calls.push(['remove_in_doublepanel', [1, id1, id2]]);
            }
        } else if (t === 11 && added) {
            calls.push(['add_in_doublepanel', [11, 0, id2, val('skin11'), toInt(val('aftercall11'), 0)]]);
        }
    });
    return calls;
}

function wizardQueue() {
    var q = el('queue1');
    var id = val('hiddenrecordsubid');
    if (!id && q && q.options.length) {
        id = q.options[0].value;
    }
    return toInt(id, -1);
}

function bindDrop(t) {
    [['l', 'pan4_'], ['r', 'pan6_']].forEach(function (p) {
        var pan = el(p[1] + t);
        if (!pan || pan.dropBound) {
            return;
        }
        pan.dropBound = true;
        pan.addEventListener('dragover', function (e) {
            if (dragInfo && dragInfo.t === t) {
                e.preventDefault();
                e.dataTransfer.dropEffect = 'move';
            }
        });
        pan.addEventListener('drop', function (e) {
            onDrop(e, p[0], t);
        });
    });
}

function onDrop(e, side, t) {
    var info = dragInfo;
    if (!info || info.t !== t) {
        return;
    }
    e.preventDefault();
    if (side === 'l') {
        if (info.side === 'r') {
            moveRow(t, info.r, false);
        }
    } else {
        var target = e.target.closest ? e.target.closest('tr') : null;
        var before = null;
        if (target && target.parentNode === (trailerRow(t) || {}).parentNode) {
            var box = target.getBoundingClientRect();
            before = e.clientY > box.top + box.height / 2 && !target.classList.contains('Dragizone')
                ? target.nextElementSibling : target;
        }
        if (info.side === 'l') {
            moveRow(t, info.r, true);
            if (isSequence(t)) {
                placeRight(t, info.r, before);
            }
        } else if (isSequence(t)) {
            placeRight(t, info.r, before);
        }
    }
    keepAlive();
}

/* ---------- 1-4: login and header ---------- */

function IgnoreEnterKey(e) {
    var ev = e || window.event;
    if (ev && (ev.key === 'Enter' || ev.keyCode === 13)) {
        ev.preventDefault();
    }
}

function warningclient() {
    var sign = el('warningsign');
    if (sign && sign.title) {
        alert(sign.title);
    }
    return true;
}

function buttonclick(id) {
    var ev = window.event;
    if (ev && (ev.key === 'Enter' || ev.keyCode === 13)) {
        ev.preventDefault();
        var b = el(id);
        if (b) {
            b.click();
        }
    }
}

function checkfunc(n) {
    if (n !== 0) {
        return true;
    }
    var fields = ['servername', 'username', 'password'];
    for (var i = 0; i < fields.length; i++) {
        var f = el(fields[i]);
        if (f && (fields[i] === 'password' ? f.value : f.value.trim()) === '') {
            f.focus();
            return false;
        }
    }
    return true;
}

/* ---------- 5: layout after every admin render ---------- */

function checklengths(n) {
    var h = window.innerHeight || document.documentElement.clientHeight;
    var single = el('pan4');
    if (single) {
        var top = single.getBoundingClientRect().top + window.pageYOffset;
        single.style.height = Math.max(150, h - top - 60) + 'px';
    }
    var dh = Math.max(160, Math.min(420, h - 320)) + 'px';
    byPrefix('pan4_').concat(byPrefix('pan6_')).forEach(function (p) {
        p.style.height = dh;
    });

    // This render has just refreshed the session, and lists come back sorted by name and
    // unfiltered, so the client state is applied again.
    lastKeepAlive = Date.now();
    // The SMTP and LDAP forms are drawn with their fields enabled as stored; the boxes may have
    // come back as the user set them, so their enable rules apply again.
    if (el('enableauth')) {
        autchange();
    }
    if (el('ldapenableldap')) {
        ldapenablechange();
    }
    var sortType = toInt(val('HiddenAdminSort0').split(',')[0], 0);
    if (el('admintable' + sortType)) {
        var s = parseSort(val('HiddenAdminSort0'), sortType);
        applyAdminSort(s.t, s.col, s.dir);
    }
    LIST_TYPES.forEach(function (t) {
        if (el('admintable' + t)) {
            if (val('adminsearch' + t)) {
                adminkeyup(t);
            } else {
                admincheckbuttonstates(t, 0);
            }
        }
    });
    byPrefix('genlsearchbox_').forEach(function (box) {
        var t = toInt(box.id.split('_')[1], 0);
        genRows('l', t).forEach(function (x) {
            genShow(t, x.r);
        });
        if (box.value.trim()) {
            genkeyup(0, t);
        }
        if (val('genrsearchbox_' + t)) {
            genkeyup(1, t);
        }
        var grp = el('genlgroup_' + t);
        if (grp && grp.value && grp.value !== '-1') {
            groupchange(t);
        }
    });
    if (!resizeBound) {
        resizeBound = true;
        window.addEventListener('resize', function () {
            checklengths(0);
        });
    }
}

/* ---------- 6: menu ---------- */

function leftpanel(n) {
    var f = el('HiddenFieldfunction');
    var cur = toInt(f.value, 0);
    if (cur < 1000) {
        cur = 1000;
    }
    if (n === 2 || n === 5 || n === 10) {
        // Section header: keep the current content (afterclick) and let the server flip the flag.
        f.value = String(cur * 100 + n) + '0';
    } else {
        f.value = String(n * 1000 + cur % 1000);
    }
    return true;
}

/* ---------- 7-14: admin lists ---------- */

function admincheckbuttonstates(t, qc) {
    // Add keeps the state the server gave it (queue creator rights).
    var n = checkedAdminRows(t).length;
    setEnabled(el('butadminedit' + t), n === 1);
    setEnabled(el('butadmindelete' + t), n >= 1);
    keepAlive();
    return true;
}

function admincheckall(t, qc) {
    var on = isChecked('admincheckall' + t);
    adminRows(t).forEach(function (x) {
        if (isShown(x.tr)) {
            var cb = el('admincheck' + t + '_' + x.i);
            if (cb) {
                cb.checked = on;
            }
        }
    });
    return admincheckbuttonstates(t, qc);
}

function adminsort(t, k) {
    var s = parseSort(val('HiddenAdminSort0'), t);
    var dir = s.col === k && s.dir === 'a' ? 'd' : 'a';
    applyAdminSort(t, k, dir);
    setVal('HiddenAdminSort0', t + ',' + k + ',' + dir);
    keepAlive();
    return false;
}

function adminkeyup(t) {
    var s = val('adminsearch' + t).toLowerCase();
    adminRows(t).forEach(function (x) {
        var hit = !s;
        for (var j = 2; j <= 5 && !hit; j++) {
            hit = txt('admincell' + t + '_' + x.i + '_' + j).toLowerCase().indexOf(s) >= 0;
        }
        setTxt('admintabdatavarsearch_' + t + '_' + x.i, hit ? '1' : '0');
        setShown(x.tr, hit);
        if (!hit) {
            uncheck('admincheck' + t + '_' + x.i);
        }
    });
    admincheckbuttonstates(t, 0);
    return true;
}

function recordedit(t, isAdd, unused) {
    if (isAdd) {
        setVal('hiddenrecordid', '-1');
        return true;
    }
    var rows = checkedAdminRows(t);
    if (rows.length !== 1) {
        return false;
    }
    setVal('hiddenrecordid', val('admincheckt' + t + '_' + rows[0].i));
    return true;
}

// Shows the delete dialog of list t on the client, with the text for one or several records.
function showDeleteDialog(t, on) {
    var several = val('hiddendeleterecordid').split('[').length > 2;
    setShown(el('pan101delete' + t), on);
    setShown(el('delete' + t), on);
    setShown(el('labdel1'), !several);
    setShown(el('labdel2'), several);
}

function recorddelete(t) {
    var ids = checkedAdminRows(t).map(function (x) {
        return '[' + val('admincheckt' + t + '_' + x.i) + ']';
    });
    if (!ids.length) {
        return false;
    }
    setVal('hiddendeleterecordid', ids.join(''));
    showDeleteDialog(t, true);
    return false;
}

function deleteconf(t) {
    var calls = [];
    val('hiddendeleterecordid').replace(/\[(\d+)\]/g, function (m, id) {
        calls.push(['remove_in_singlepanel', [t, toInt(id, 0)]]);
        return m;
    });
    setEnabled(el('realdel' + t), false);
    setEnabled(el('realdelcancel' + t), false);
    runCalls(calls, function () {
        setVal('hiddendeleterecordid', '');
        refresh();
    });
    return false;
}

function deletecancel(t) {
    setVal('hiddendeleterecordid', '');
    showDeleteDialog(t, false);
    return true;
}

/* ---------- 15-19: saving the edit forms ---------- */

function recordId() {
    var n = toInt(val('hiddenrecordid'), -1);
    return n > 0 ? n : -1;
}

// Stores the record through method, then the panel calls built from its id, then shows the list.
function saveRecord(t, method, args, panelsFor, serverMessage) {
    var btn = el('saveedit' + t);
    var fail = function (msg) {
        setEnabled(btn, true);
        if (serverMessage && msg) {
            showMessage(msg, true);
        } else {
            showText(265, true);
        }
    };
    setEnabled(btn, false);
    pm(method, args, function (res) {
        var r = parseResult(res);
        if (r.code !== 0 || r.id <= 0) {
            fail(r.code !== 0 ? r.msg : '');
            return;
        }
        runCalls(panelsFor(r.id), function (failed) {
            if (failed) {
                // Keep the saved id so a second Save updates instead of adding again.
                setVal('hiddenrecordid', String(r.id));
                fail('');
            } else {
                setVal('hiddenrecordid', '');
                refresh();
            }
        });
    }, function () {
        fail('');
    });
}

function write_queuedata(t, flag) {
    var name = val('queuename');
    var waiting = val('waitingtime');
    var exc = val('waitingtimeexc');
    var fwd = val('forwardnoagent');
    var wrap = val('wrapuptime');
    var ring = val('ringtime');
    var manual = val('wrapupmode') === '2';
    var digits = /^\+?\d+$/;
    var err = 0;
    if (!name) {
        err = 278;
    } else if (!waiting) {
        err = 279;
    } else if (!isInt(waiting)) {
        err = 280;
    } else if (exc && !digits.test(exc)) {
        err = 282;
    } else if (fwd && !digits.test(fwd)) {
        err = 284;
    } else if (!manual && !wrap) {
        err = 285;
    } else if (!manual && !isInt(wrap)) {
        err = 286;
    } else if (!ring) {
        err = 303;
    } else if (!isInt(ring)) {
        err = 304;
    } else if (toInt(ring, 0) < 5 || toInt(ring, 0) > 180) {
        err = 324;
        setVal('ringtime', toInt(ring, 0) < 5 ? '5' : '180');
    }
    if (err) {
        showText(err, true);
        return false;
    }
    var enhance = el('enhancediv');
    var cat = el('catsecdiv');
    var withCategories = !!cat && cat.classList.contains('inlineblock') && !(enhance && enhance.style.display === 'none');
    saveRecord(4, 'add_or_save_queue', [
        recordId(), name, toInt(waiting, 0), exc, fwd, manual ? -9999 : toInt(wrap, 0),
        toInt(val('langqueue'), 0), toInt(ring, 0), isChecked('allowusers'), val('holdmusic'),
        toInt(val('callstrat'), 0), toInt(val('lastusermode'), 0), toInt(val('callwithinseconds'), 1800),
        toInt(val('waitforuserseconds'), 30), toInt(val('offercallback'), 0), toInt(val('callvalidminseconds'), 0),
        toInt(val('categorizemode'), 0), toInt(val('announcemode'), 1)
    ], function (id) {
        return withCategories ? panelCalls(4, id).concat(panelCalls(104, id)) : panelCalls(4, id);
    }, true);
    return false;
}

// Thresholds: an empty (or unreadable) box is stored as -9999.
function threshold(id) {
    return toInt(val(id), -9999);
}

function write_wallboarddata(t, flag) {
    var name = val('namewallboard');
    if (!name) {
        showText(274, true);
        return false;
    }
    saveRecord(9, 'add_or_save_wallboard', [
        recordId(), name, val('displayname'), toInt(val('language'), 0), toInt(val('design'), 0),
        toInt(val('refresh'), 0), threshold('waiting'), threshold('agentsbusy'), threshold('agav'),
        threshold('avwa'), threshold('sele'), threshold('missed'), toInt(val('wallboardtype'), 0),
        toInt(val('authorisation'), 0)
    ], function (id) {
        var calls = panelCalls(9, id).concat(panelCalls(109, id));
        genRows('r', 9).forEach(function (x) {
            var q = txt('genrtabdatavarid2_9_' + x.r);
            if (gflag('r', 'active', 9, x.r) && el('waiting_' + q)) {
                calls.push(['update_wallboard_subsettings', [
                    id, toInt(q, 0), threshold('waiting_' + q), threshold('agentsbusy_' + q),
                    threshold('agav_' + q), threshold('avwa_' + q), threshold('sele_' + q),
                    threshold('missed_' + q), isChecked('changeall_' + q) ? 1 : 0
                ]]);
            }
        });
        return calls;
    }, false);
    return false;
}

function firstBadAddress(list) {
    var parts = list.split(';');
    for (var i = 0; i < parts.length; i++) {
        var a = parts[i].trim();
        var at = a.indexOf('@');
        if (a && !(/^[^\s@<>()\[\],;:"]+@[^\s@<>()\[\],;:"]+$/.test(a) && a.lastIndexOf('.') > at)) {
            return a;
        }
    }
    return null;
}

function write_reportdata(t, flag) {
    var name = val('namereport');
    var start = val('starttime_officehours');
    var end = val('endtime_officehours');
    var exec = val('frequencyexecutiontime');
    var freq = val('frequencytype');
    var to = val('torecipients');
    var cc = val('ccrecipients');
    var bcc = val('bccrecipients');
    var mask = 0;
    ['sunday', 'monday', 'tuesday', 'wednesday', 'thursday', 'friday', 'saturday'].forEach(function (d, i) {
        if (isChecked(d)) {
            mask += 1 << i;
        }
    });
    var err = 0;
    if (!name) {
        err = 274;
    } else if (!start) {
        err = 267;
    } else if (!TIME_RE.test(start)) {
        err = 268;
    } else if (!end) {
        err = 269;
    } else if (!TIME_RE.test(end)) {
        err = 270;
    } else if (freq === '0' && !exec) {
        err = 289;
    } else if (freq === '0' && !TIME_RE.test(exec)) {
        err = 290;
    } else if (freq === '0' && !mask) {
        err = 266;
    } else if (!to) {
        err = 271;
    }
    if (err) {
        showText(err, true);
        return false;
    }
    var bad = firstBadAddress(to);
    if (bad === null) {
        bad = firstBadAddress(cc);
    }
    if (bad === null) {
        bad = firstBadAddress(bcc);
    }
    if (bad !== null) {
        showText(272, true, bad);
        return false;
    }
    saveRecord(6, 'add_or_save_report', [
        recordId(), name, toInt(val('interval_in_minutes'), 5), toInt(val('language'), 0), toInt(freq, 0),
        mask, start, end, exec, to, cc, bcc, isChecked('userstatistics')
    ], function (id) {
        return panelCalls(6, id);
    }, false);
    return false;
}

function write_callcatdata(t, flag) {
    var name = val('namecallcat');
    if (!name) {
        showText(274, true);
        return false;
    }
    saveRecord(14, 'add_or_save_callcategory', [recordId(), name], function () {
        return [];
    }, false);
    return false;
}

function write_doublepaneldata(t, flag) {
    if (flag === 1) {
        // Queue picker of panel 1 (wizard step 4): store the moves for the old queue, then
        // let the server rebuild the panel for the new one.
        var oldQueue = wizardQueue();
        runCalls(panelCalls(t, oldQueue), function () {
            setVal('hiddenrecordsubid', val('queue1'));
            refresh();
        });
        return false;
    }
    var btn = el('saveedit3');
    setEnabled(btn, false);
    if (t === 11) {
        runCalls(panelCalls(11, 0), function (failed) {
            if (failed) {
                setEnabled(btn, true);
                showText(265, true);
            } else {
                postBack('saveedit3');
            }
        });
        return false;
    }
    var userid = toInt(val('hiddenrecordid'), 0);
    var calls = [];
    var skin = el('skinedit3');
    if (skin && isShown(skin) && skin.value !== '') {
        calls.push(['saveskinforuser', [userid, skin.value]]);
    }
    calls.push(['saveuserinfo', [userid, toInt(val('aftercalledit3'), 0), false]]);
    runCalls(calls.concat(panelCalls(3, userid)), function (failed) {
        if (failed) {
            setEnabled(btn, true);
            showText(265, true);
        } else {
            setVal('hiddenrecordid', '');
            refresh();
        }
    });
    return false;
}

/* ---------- 20-22: wizard ---------- */

// Step 4 Next and Back: store panel 1 for the selected queue (there is nothing to store without
// a queue), then run the server's Nextwizard or Backwizard.
function saveWizardPanel(button) {
    var queue = wizardQueue();
    runCalls(queue < 0 ? [] : panelCalls(1, queue), function () {
        postBack(button);
    });
}

// Step 4's Back button has only the server handler, so its click is taken here first.
document.addEventListener('click', function (e) {
    if (e.target && e.target.id === 'but02_4') {
        e.preventDefault();
        e.stopPropagation();
        saveWizardPanel('but02_4');
    }
}, true);

function func(n) {
    if (n === 4) {
        saveWizardPanel('but01_4');
        return false;
    }
    el('HiddenFieldfunction').value = n + '+';
    return true;
}

function bfunc(n) {
    el('HiddenFieldfunction').value = n + '-';
    return true;
}

function thisfunc(i) {
    return false;
}

/* ---------- 23-29: double panels ---------- */

function doublepanelmove(dir, t) {
    var from = dir > 0 ? 'l' : 'r';
    genRows(from, t).forEach(function (x) {
        if (!gflag(from, 'active', t, x.r) || !isShown(x.tr)) {
            return;
        }
        if (Math.abs(dir) === 2 || isChecked('gen' + from + 'tabdatacheck_' + t + '_' + x.r)) {
            moveRow(t, x.r, dir > 0);
            if (dir > 0 && isSequence(t)) {
                placeRight(t, x.r, null);
            }
        }
    });
    uncheck('genltabheadercheck_' + t);
    uncheck('genrtabheadercheck_' + t);
    keepAlive();
    return false;
}

function doublecheck(side, t) {
    var s = side ? 'r' : 'l';
    var on = isChecked('gen' + s + 'tabheadercheck_' + t);
    genRows(s, t).forEach(function (x) {
        if (isShown(x.tr)) {
            var cb = el('gen' + s + 'tabdatacheck_' + t + '_' + x.r);
            if (cb) {
                cb.checked = on;
            }
        }
    });
    keepAlive();
}

function doublesort(side, t, col) {
    var s = side ? 'r' : 'l';
    var field = side ? 'HiddenDoubleSort1' : 'HiddenDoubleSort0';
    var cur = parseSort(val(field), t);
    var dir = cur.col === col && cur.dir === 'a' ? 'd' : 'a';
    sortRows(genRows(s, t).map(function (x) {
        return x.tr;
    }), function (tr) {
        var r = tr.id.split('_')[2];
        var drop = el('genrtabdatadrop_' + t + '_' + r + '_' + col);
        return col > 2 && drop ? drop.value : txt('gen' + s + 'tabdatacell_' + t + '_' + r + '_' + col);
    }, dir);
    setArrows('gen' + s + 'tabheaderimage', t, 1, col, dir);
    setVal(field, t + ',' + col + ',' + dir);
    keepAlive();
    return false;
}

function genkeyup(side, t) {
    var s = side ? 'r' : 'l';
    genRows(s, t).forEach(function (x) {
        genMatch(s, t, x.r);
        genShow(t, x.r);
    });
    keepAlive();
    return true;
}

function groupchange(t) {
    var group = val('genlgroup_' + t);
    var apply = function (members) {
        genRows('l', t).forEach(function (x) {
            var id = txt('genltabdatavarid1_' + t + '_' + x.r);
            setGflag('l', 'group', t, x.r, !members || members.indexOf(id) >= 0);
            genShow(t, x.r);
        });
    };
    if (group === '-1' || group === '') {
        apply(null);
    } else {
        pm('swyxgroupmembers', [toInt(group, 0), t], function (res) {
            var ids = [];
            String(res || '').replace(/X(\d+)Y/g, function (m, id) {
                ids.push(id);
                return m;
            });
            apply(ids);
        }, function () {
            apply(null);
        });
    }
    keepAlive();
    return true;
}

function dropchange(t, row, col) {
    setTxt('genrtabdatavarupdate_' + t + '_' + row, '1');
    if (col === 5) {
        var on = val('genrtabdatadrop_' + t + '_' + row + '_5') !== '0';
        setEnabled(el('genrtabdatadrop_' + t + '_' + row + '_3'), on);
        setEnabled(el('genrtabdatadrop_' + t + '_' + row + '_4'), on);
    }
    keepAlive();
    return true;
}

function dragstart_handler(event) {
    var tr = event.target && event.target.closest ? event.target.closest('tr') : null;
    var m = tr ? /^gen([lr])tabdatarow_(\d+)_(\d+)$/.exec(tr.id) : null;
    if (!m) {
        return;
    }
    var t = toInt(m[2], 0);
    dragInfo = { side: m[1], t: t, r: m[3] };
    event.dataTransfer.effectAllowed = 'move';
    event.dataTransfer.setData('text', tr.id);
    bindDrop(t);
    setShown(trailerRow(t), true);
    keepAlive();
}

function dragend_handler(event) {
    if (dragInfo) {
        setShown(trailerRow(dragInfo.t), false);
    }
    dragInfo = null;
}

/* ---------- 30-33: queue form ---------- */

function chg_wrap() {
    var fixed = val('wrapupmode') !== '2';
    var div = el('wrapsecdiv');
    if (div) {
        div.className = fixed ? 'inlineblock' : 'unseen';
    }
    if (fixed && val('wrapuptime') === '-9999') {
        setVal('wrapuptime', val('wrapuptimebu'));
    }
    keepAlive();
    return true;
}

function chg_strat() {
    var texts = { '0': 441, '1': 442, '2': 443, '3': 461 };
    var nr = texts[val('callstrat')] || 441;
    pm('create_strat_message', [nr], function (text) {
        setTxt('labcallexpla', text);
    });
    keepAlive();
    return true;
}

function chg_lur() {
    var on = val('lastusermode') !== '0';
    ['lab10051', 'callwithinseconds', 'lab10052', 'lab10053', 'waitforuserseconds', 'lab10054'].forEach(function (id) {
        setShown(el(id), on);
    });
    keepAlive();
    return true;
}

function chg_cat() {
    var div = el('catsecdiv');
    if (div) {
        div.className = val('categorizemode') === '1' ? 'inlineblock' : 'unseen';
    }
    keepAlive();
    return true;
}

/* ---------- 34-37: SMTP and LDAP ---------- */

function autchange() {
    var on = isChecked('enableauth');
    setEnabled(el('smtpusername'), on);
    setEnabled(el('smtppassword'), on);
    keepAlive();
    return true;
}

function ldapenablechange() {
    var on = isChecked('ldapenableldap');
    ['ldapserver', 'ldapport', 'ldapanothernode', 'ldapusessl', 'ldapenableauth'].forEach(function (id) {
        setEnabled(el(id), on);
    });
    setEnabled(el('ldapnode'), on && isChecked('ldapanothernode'));
    setEnabled(el('ldapusername'), on && isChecked('ldapenableauth'));
    setEnabled(el('ldappassword'), on && isChecked('ldapenableauth'));
    keepAlive();
    return true;
}

function ldapnodechange() {
    setEnabled(el('ldapnode'), isChecked('ldapanothernode'));
    keepAlive();
    return true;
}

function ldapautchange() {
    var on = isChecked('ldapenableauth');
    setEnabled(el('ldapusername'), on);
    setEnabled(el('ldappassword'), on);
    keepAlive();
    return true;
}

/* ---------- 38-40: wallboard form ---------- */

// Shows the colour bands of one threshold; agents available (2) and service level (4) are
// better when higher.
function fillFormula(i, suffix) {
    var base = METRICS[i];
    var v = val(base + suffix);
    var bands = ['', '', ''];
    if (/^\d+$/.test(v)) {
        var n = toInt(v, 0);
        bands = i === 2 || i === 4
            ? ['\u2265 ' + n, '< ' + n, '< ' + Math.ceil(n / 2)]
            : ['< ' + n, '\u2265 ' + n, '\u2265 ' + 2 * n];
    }
    setVal(base + 'gr' + suffix, bands[0]);
    setVal(base + 'or' + suffix, bands[1]);
    setVal(base + 're' + suffix, bands[2]);
}

function check_all_formulae(i) {
    if (i < 0) {
        byPrefix('formulasub_').forEach(function (div) {
            var q = div.id.slice('formulasub_'.length);
            for (var k = 0; k < METRICS.length; k++) {
                fillFormula(k, '_' + q);
            }
        });
        for (var k = 0; k < METRICS.length; k++) {
            fillFormula(k, '');
        }
    } else {
        fillFormula(i, '');
        keepAlive();
    }
    return true;
}

function check_all_subformulae(i, q) {
    fillFormula(i, '_' + q);
    keepAlive();
    return true;
}

function make_formulae_visible(initial, changed) {
    var type = val('wallboardtype');
    var queues = type !== '1';
    var agents = type !== '0';
    setShown(el('formex'), agents);
    setShown(el('wallusersection'), agents);
    setShown(el('formex21'), queues);
    setShown(el('formex22'), queues);
    setShown(el('formulasection'), queues);
    if (changed) {
        check_all_formulae(-1);
        keepAlive();
    }
    return true;
}

/* ---------- 41-44: report form and request report ---------- */

function repdropchange() {
    var f = val('frequencytype');
    setShown(el('labreportinfod'), f === '0');
    setShown(el('labreportinfow'), f === '1');
    setShown(el('labreportinfom'), f === '4');
    keepAlive();
    return true;
}

// Puts back the single "-1" item (text 405) of the period list.
function resetTimeframes(list) {
    var keep = Array.prototype.filter.call(list.options, function (o) {
        return o.value === '-1';
    })[0];
    list.options.length = 0;
    if (keep) {
        list.add(keep);
    } else {
        pm('create_error_message', [405], function (text) {
            list.add(new Option(text, '-1'));
        });
    }
}

function requestreportchanged() {
    var report = val('droprep8');
    var list = el('timeframe8');
    setEnabled(el('dorequest'), false);
    if (!list) {
        return true;
    }
    if (report === '-1') {
        resetTimeframes(list);
        setEnabled(list, false);
        return true;
    }
    pm('gettimeframes', [toInt(report, -1)], function (res) {
        var items = [];
        try {
            items = JSON.parse(res).timeframes || [];
        } catch (e) {
            items = [];
        }
        if (!items.length) {
            resetTimeframes(list);
            setEnabled(list, false);
            return;
        }
        list.options.length = 0;
        items.forEach(function (it) {
            list.add(new Option(it.text, it.value));
        });
        setEnabled(list, true);
        requesttimechanged();
    });
    keepAlive();
    return true;
}

function requesttimechanged() {
    var v = val('timeframe8');
    setEnabled(el('dorequest'), v !== '-1' && v !== '-2' && v !== '');
    return true;
}

function requestreport() {
    var btn = el('dorequest');
    setEnabled(btn, false);
    pm('requestreport', [toInt(val('droprep8'), -1), val('timeframe8')], function (res) {
        var r = parseResult(res);
        showMessage(r.msg, r.code !== 0);
        setEnabled(btn, true);
    }, function () {
        setEnabled(btn, true);
        showText(409, true);
    });
    return false;
}
