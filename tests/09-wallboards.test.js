// Wallboards and call categories. The refused licence hides them from the menu, so
// the screens are opened through their menu modes (9, 14) as leftpanel(n) would.
const { test, before } = require('node:test');
const assert = require('node:assert');
const { adminSession, click, mode, settle, sql } = require('./page');

const QUEUE = 'Wallboard queue';
let q, agent; // the queue's id and an agent's name, both made by this file

// Clicks a Save or OK whose page method calls end in a refresh, and waits for that postback.
async function save(page, sel) {
    const posted = page.waitForResponse(r => r.url().endsWith('/adminvg.aspx') && r.request().method() === 'POST');
    await page.click(sel);
    await posted;
    await settle(page);
}

const rowOf = (page, rows, name) => page.$$eval(rows, (trs, name) => trs.find(tr => tr.textContent.includes(name)).id.split('_').pop(), name);
const pick = async (page, t, name) => page.check(`#admincheck${t}_${await rowOf(page, `#admintable${t} tr`, name)}`);
async function moveRight(page, t, name) {
    await page.check(`#genltabdatacheck_${t}_${await rowOf(page, `#genltabdata_${t} tr`, name)}`);
    await page.click(`#right1_${t}`);
}
const shownRight = (page, t) => page.$$eval(`#genrtabdata_${t} tr`,
    trs => trs.filter(tr => tr.style.display !== 'none').map(tr => tr.cells[1].textContent.trim()));
const wallboard = name => sql(`select wallboardid from svg_ta_wallboardconfigurations where wallboardname = '${name}'`);

// A new wallboard of type 2 (queues and agents) with the queue, the agent and per-queue thresholds.
async function newWallboard(page, name, perQueue = {}, changeAll = false) {
    await mode(page, 9);
    await click(page, '#butadminadd9');
    await page.fill('#namewallboard', name);
    await page.selectOption('#wallboardtype', '2');
    await moveRight(page, 9, QUEUE);
    await moveRight(page, 109, agent);
    for (const [k, v] of Object.entries(perQueue)) await page.type(`#${k}_${q}`, v);
    if (changeAll) await page.check(`#changeall_${q}`);
}

before(() => adminSession(async page => {
    await mode(page, 4);
    await click(page, '#butadminadd4');
    await page.fill('#queuename', QUEUE);
    await save(page, '#saveedit4');
    q = sql(`select queuenameid from svg_ta_queuenames where queuename = '${QUEUE}' and active = 1`);
    assert.ok(q, 'queue created through the queues list');
    await mode(page, 3);
    await click(page, '#butadminadd3');
    agent = await page.$eval('#genltabdata_11 tr[draggable]', tr => tr.innerText.trim());
    await moveRight(page, 11, agent);
    await save(page, '#saveedit3');
}));

test('a wallboard is added with all its settings and reopens with them', () => adminSession(async page => {
    await newWallboard(page, 'Hall', { waiting: '7', missed: '9' });
    await page.fill('#displayname', 'Hall board');
    await page.selectOption('#authorisation', '1');
    await page.selectOption('#language', '1');
    await page.selectOption('#design', '1');
    await page.fill('#refresh', '30');
    const limits = { waiting: '5', agentsbusy: '3', agav: '2', avwa: '60', sele: '80', missed: '4' };
    for (const [k, v] of Object.entries(limits)) {
        await page.type('#' + k, v);
        for (const c of ['gr', 'or', 're']) assert.notStrictEqual(await page.inputValue(`#${k}${c}`), '', k + c);
    }
    await save(page, '#saveedit9');
    assert.strictEqual(sql(`select q.sequence, u.sequence from svg_ta_wallboardqueues q join svg_ta_wallboardusers u
        on u.wallboardid = q.wallboardid where q.wallboardid = ${wallboard('Hall')}`), '1|1');
    await pick(page, 9, 'Hall');
    await click(page, '#butadminedit9');
    for (const [k, v] of Object.entries({ namewallboard: 'Hall', displayname: 'Hall board', wallboardtype: '2', authorisation: '1',
        language: '1', design: '1', refresh: '30', ...limits, [`waiting_${q}`]: '7', [`missed_${q}`]: '9' }))
        assert.strictEqual(await page.inputValue('#' + k), v, k);
    assert.deepStrictEqual(await shownRight(page, 9), [QUEUE]);
    assert.deepStrictEqual(await shownRight(page, 109), [agent]);
}));

test('"change all" gives the queue thresholds to every wallboard with that queue', () => adminSession(async page => {
    await newWallboard(page, 'Entrance', { waiting: '5' });
    await save(page, '#saveedit9');
    await newWallboard(page, 'Office', { waiting: '11' }, true);
    await save(page, '#saveedit9');
    assert.strictEqual(sql(`select waiting_parameter from svg_ta_wallboardqueues where wallboardid = ${wallboard('Entrance')}`), '11');
}));

test('the wallboard type shows and hides its sections', () => adminSession(async page => {
    await mode(page, 9);
    await click(page, '#butadminadd9');
    const ids = ['formex', 'wallusersection', 'formex21', 'formex22', 'formulasection'];
    for (const [type, shown] of [['0', [0, 0, 1, 1, 1]], ['1', [1, 1, 0, 0, 0]], ['2', [1, 1, 1, 1, 1]]]) {
        await page.selectOption('#wallboardtype', type);
        for (let i = 0; i < ids.length; i++) assert.strictEqual(await page.isVisible('#' + ids[i]), !!shown[i], `type ${type} ${ids[i]}`);
    }
}));

test('deleting a wallboard removes it with its queue and user rows', () => adminSession(async page => {
    await newWallboard(page, 'Gone');
    await save(page, '#saveedit9');
    const id = wallboard('Gone');
    await pick(page, 9, 'Gone');
    await page.click('#butadmindelete9');
    await save(page, '#realdel9');
    assert.strictEqual(sql(`select count(*) from (select wallboardid from svg_ta_wallboardconfigurations union all select wallboardid
        from svg_ta_wallboardqueues union all select wallboardid from svg_ta_wallboardusers) where wallboardid = ${id}`), '0');
    assert.ok(!(await page.textContent('#admintable9')).includes('Gone'));
}));

test('a wallboard the database refuses shows an error and the server says why', () => adminSession(async page => {
    await mode(page, 9);
    await click(page, '#butadminadd9');
    await page.fill('#namewallboard', 'x'.repeat(300)); // longer than the column
    const answer = page.waitForResponse(/add_or_save_wallboard/);
    await page.click('#saveedit9');
    assert.match((await (await answer).json()).d, /^-1:.+/);
    await page.waitForSelector('#erroradmin.erroradminmessage');
}));

async function addCategory(page, name) {
    await click(page, '#butadminadd14');
    await page.fill('#namecallcat', name);
    await save(page, '#saveedit14');
}

test('a call category is added, renamed and deleted (deactivated)', () => adminSession(async page => {
    await mode(page, 14);
    await addCategory(page, 'Complaints');
    await pick(page, 14, 'Complaints');
    await click(page, '#butadminedit14');
    await page.fill('#namecallcat', 'Praise &amp; thanks');
    await save(page, '#saveedit14');
    const id = sql("select callcategoryid from svg_ta_callcategories where name = 'Praise &amp; thanks' and active = 1");
    await pick(page, 14, 'Praise &amp; thanks');
    await click(page, '#butadminedit14');
    assert.strictEqual(await page.textContent('#lab10008'), 'Edit call category Praise &amp; thanks');
    await click(page, '#canceledit14');
    await pick(page, 14, 'Praise &amp; thanks');
    await page.click('#butadmindelete14');
    await save(page, '#realdel14');
    assert.strictEqual(sql(`select active from svg_ta_callcategories where callcategoryid = ${id}`), '0');
    assert.ok(!(await page.textContent('#admintable14')).includes('Praise'));
}));

test('a queue is given call categories in order in panel 104', () => adminSession(async page => {
    await mode(page, 14);
    await addCategory(page, 'Orders');
    await addCategory(page, 'Returns');
    await mode(page, 4);
    await pick(page, 4, QUEUE);
    await click(page, '#butadminedit4');
    await page.evaluate(() => { document.getElementById('enhancediv').style.display = ''; }); // hidden without the licence
    await page.selectOption('#categorizemode', '1');
    await moveRight(page, 104, 'Returns');
    await moveRight(page, 104, 'Orders');
    await save(page, '#saveedit4');
    assert.strictEqual(sql(`select c.name from svg_ta_queuecallcategories qc join svg_ta_callcategories c
        on c.callcategoryid = qc.callcategoryid where qc.queuenameid = ${q} order by qc.sequence`), 'Returns\nOrders');
    await pick(page, 4, QUEUE);
    await click(page, '#butadminedit4');
    assert.deepStrictEqual(await shownRight(page, 104), ['Returns', 'Orders']);
}));
