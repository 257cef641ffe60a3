// The users list, adding users from the PBX (panel 11), editing (panel 3) and deleting.
const { test } = require('node:test');
const assert = require('node:assert');
const { session, click, signInHome, sql } = require('./page');

// Signs in (skipping the wizard when no queue is active) and opens a menu entry.
async function menu(page, button) {
    await signInHome(page);
    if (!(await page.isVisible(button))) await click(page, '#but101');
    await click(page, button);
}

// The visible rows of the users list, in screen order.
const listed = page => page.$$eval('#admintable3 tr[id^=adminrow3_]', rows => rows
    .filter(r => r.style.display !== 'none')
    .map(r => ({ i: r.id.split('_')[1], name: r.cells[1].textContent.trim() })));

async function check(page, name) {
    await page.check(`#admincheck3_${(await listed(page)).find(r => r.name === name).i}`);
}

async function edit(page, name) {
    await check(page, name);
    await click(page, '#butadminedit3');
}

// Row number of a double-panel entry by its name.
const panelRow = (page, t, name) => page.$$eval(`[id^=genltabdatacell_${t}_][id$=_2]`,
    (cells, n) => cells.find(c => c.textContent.trim() === n).id.split('_')[2], name);

// Adds the given PBX users (or the first two offered), each found with the left search box and
// moved with the select-all box and ">".
async function addUsers(page, skin, mode, names) {
    await click(page, '#butadminadd3');
    names = names || (await page.$$eval('[id^=genltabdatacell_11_][id$=_2]',
        cells => cells.map(c => c.textContent.trim()))).slice(0, 2);
    for (const name of names) {
        await page.fill('#genlsearchbox_11', '');
        await page.type('#genlsearchbox_11', name);
        await page.check('#genltabheadercheck_11');
        await page.click('#right1_11');
    }
    await page.selectOption('#skin11', skin);
    await page.selectOption('#aftercall11', mode);
    await click(page, '#saveedit3');
    return names;
}

const QUEUED = "select u.name from svg_ta_users u join svg_ta_queuemembers m on m.userid = u.userid " +
    "join svg_ta_queuenames q on q.queuenameid = m.queuenameid where q.queuename = 'Users queue' and u.active = 1";

test('Add makes PBX users agents with the chosen skin and after-call mode', () => session(async page => {
    await menu(page, '#but102');
    const names = await addUsers(page, 'Night.skin', '3');
    assert.strictEqual(names.length, 2);
    for (const name of names) {
        assert.ok((await listed(page)).some(r => r.name === name), name);
        assert.strictEqual(sql(`select active, aftercalltimemode from svg_ta_users where name = '${name}'`), '1|3');
    }
    await edit(page, names[0]);
    assert.strictEqual(await page.inputValue('#skinedit3'), 'Night.skin');
}));

test('the users list filters, sorts and checks all rows', () => session(async page => {
    await menu(page, '#but102');
    const all = (await listed(page)).map(r => r.name);
    assert.ok(all.length >= 2);
    await page.click('#admintablehead3 [onclick="return adminsort(3,2)"]');
    assert.deepStrictEqual((await listed(page)).map(r => r.name), [...all].reverse());
    await page.check('#admincheckall3');
    assert.ok(await page.isDisabled('#butadminedit3'));
    assert.ok(await page.isEnabled('#butadmindelete3'));
    await page.type('#adminsearch3', all[0]);
    const hits = all.filter(n => n.toLowerCase().includes(all[0].toLowerCase()));
    assert.deepStrictEqual((await listed(page)).map(r => r.name).sort(), [...hits].sort());
    assert.strictEqual(await page.isEnabled('#butadminedit3'), hits.length === 1, 'hidden rows are unchecked');
}));

test('Edit saves skin, after-call mode and queues with their criteria; Cancel saves nothing', () => session(async page => {
    await menu(page, '#but103');
    if (sql("select count(*) from svg_ta_queuenames where active = 1 and queuename = 'Users queue'") === '0') {
        await click(page, '#butadminadd4');
        await page.fill('#queuename', 'Users queue');
        await page.fill('#waitingtime', '60');
        await click(page, '#saveedit4');
    }
    await click(page, '#but102');
    const name = (await listed(page))[0].name;
    await edit(page, name);
    await page.selectOption('#skinedit3', 'Compact.skin');
    await page.selectOption('#aftercalledit3', '2');
    const r = await panelRow(page, 3, 'Users queue');
    await page.check(`#genltabdatacheck_3_${r}`);
    await page.click('#right1_3');
    for (const [col, v] of [[3, '3'], [4, '2'], [5, '3']]) await page.selectOption(`#genrtabdatadrop_3_${r}_${col}`, v);
    await click(page, '#saveedit3');
    await edit(page, name);
    assert.strictEqual(await page.inputValue('#skinedit3'), 'Compact.skin');
    assert.strictEqual(await page.inputValue('#aftercalledit3'), '2');
    for (const [col, v] of [[3, '3'], [4, '2'], [5, '3']]) assert.strictEqual(await page.inputValue(`#genrtabdatadrop_3_${r}_${col}`), v);
    await page.selectOption('#aftercalledit3', '0');
    await click(page, '#canceledit3');
    assert.ok(await page.isVisible('#admintable3'));
    assert.strictEqual(sql(`select aftercalltimemode from svg_ta_users where name = '${name}'`), '2');
}));

test('Delete asks for one or several users; OK deactivates them, drops their queues and resets the skin', () => session(async page => {
    await menu(page, '#but102');
    const queued = sql(QUEUED + ' limit 1');
    const other = (await listed(page)).find(r => r.name !== queued).name;
    await check(page, queued);
    await click(page, '#butadmindelete3');
    assert.ok(await page.isVisible('#labdel1') && !(await page.isVisible('#labdel2')));
    await click(page, '#realdelcancel3');
    assert.ok(!(await page.isVisible('#delete3')));
    await check(page, queued);
    await check(page, other);
    await click(page, '#butadmindelete3');
    assert.ok(await page.isVisible('#labdel2'));
    await click(page, '#realdel3');
    const left = (await listed(page)).map(r => r.name);
    assert.ok(!left.includes(queued) && !left.includes(other));
    assert.strictEqual(sql(`select group_concat(active) from svg_ta_users where name in ('${queued}', '${other}')`), '0,0');
    assert.strictEqual(sql(QUEUED.replace('u.active = 1', `u.name = '${queued}'`)), '');
    await addUsers(page, '', '0', [queued]);
    await edit(page, queued);
    assert.strictEqual(await page.inputValue('#skinedit3'), '', 'skin back to the server default');
}));
