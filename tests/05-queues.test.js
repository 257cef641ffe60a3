// Queues from the menu: add (form, PBX queue user, members), edit, delete, a refused save.
const { test } = require('node:test');
const assert = require('node:assert');
const { open, click, settle, signInHome, sql } = require('./page');

// Signs in in English, skips the wizard when no queue is active and opens the queues list.
async function session(fn) {
    const { browser, page } = await open();
    try {
        await click(page, '#englishflag');
        await signInHome(page);
        if (!(await page.isVisible('#but103'))) await click(page, '#but101');
        await click(page, '#but103');
        await fn(page);
    } finally { await browser.close(); }
}

const cellRow = (page, prefix, name) => page.$$eval(`[id^=${prefix}][id$=_2]`, (cells, n) => {
    const c = cells.find(e => e.textContent.trim() === n);
    return c && c.id.split('_').slice(-2)[0];
}, name);

// Save: either the list comes back or the form shows a message.
async function save(page) {
    await page.click('#saveedit4');
    await page.waitForFunction(() => document.getElementById('butadminadd4') ||
        (document.getElementById('erroradmin') || {}).textContent);
    await settle(page);
}

async function open4(page, name) {
    await page.check(`#admincheck4_${await cellRow(page, 'admincell4_', name)}`);
    await click(page, '#butadminedit4');
}

// The names on the right of the users panel of the open queue form.
const members = page => page.$$eval('[id^=genrtabdatarow_4_]', rows => rows
    .filter(r => r.style.display !== 'none')
    .map(r => r.cells[1].textContent.trim()).sort());

// Makes the PBX users agents (Users, Add) where they are not yet, then adds queue name with them.
async function addQueue(page, name, agents) {
    await click(page, '#but102');
    await click(page, '#butadminadd3');
    for (const a of agents) {
        const r = await cellRow(page, 'genltabdatacell_11_', a);
        if (r) await page.check(`#genltabdatacheck_11_${r}`);
    }
    await page.click('#right1_11');
    await page.click('#saveedit3');
    await page.waitForSelector('#butadminadd3');
    await click(page, '#but103');
    await click(page, '#butadminadd4');
    await page.fill('#queuename', name);
    for (const a of agents) await page.check(`#genltabdatacheck_4_${await cellRow(page, 'genltabdatacell_4_', a)}`);
    await page.click('#right1_4');
}

const qsql = (name, cols) => sql(`select ${cols} from svg_ta_queuenames where queuename = '${name}' and active = 1`);

test('Add stores a queue with its fields, its PBX user and members, and lists it; its form shows the name as typed', () => session(async page => {
    await addQueue(page, 'Hotline &amp; A', ['Carla Dijk', 'Frank Gerrits']);
    await page.fill('#waitingtime', '90');
    await page.fill('#ringtime', '25');
    await page.selectOption('#langqueue', '1');
    await page.selectOption('#callstrat', '2');
    await page.fill('#forwardnoagent', '777');
    await page.selectOption(`#genrtabdatadrop_4_${await cellRow(page, 'genrtabdatacell_4_', 'Carla Dijk')}_5`, '3');
    await save(page);
    assert.ok(Number(qsql('Hotline &amp; A', 'swyxuserid')) > 0, 'PBX queue user');
    assert.strictEqual(qsql('Hotline &amp; A', 'maxwaitingtime, ringtime, language, callstrategy, forward_nousernumber'), '90|25|1|2|777');
    assert.strictEqual(sql("select u.name, m.mode, m.priority from svg_ta_queuemembers m join svg_ta_users u on u.userid = m.userid " +
        "join svg_ta_queuenames q on q.queuenameid = m.queuenameid where q.queuename = 'Hotline &amp; A' order by u.name"),
        'Carla Dijk|100|3\nFrank Gerrits|100|5');
    assert.strictEqual(await page.textContent(`#admincell4_${await cellRow(page, 'admincell4_', 'Hotline &amp; A')}_5`), '2');
    await open4(page, 'Hotline &amp; A');
    assert.strictEqual(await page.textContent('#lab10000'), 'Edit queue Hotline &amp; A');
}));

test('Edit saves changed fields, a new name (also on the PBX) and members, shown again on reopening', () => session(async page => {
    await addQueue(page, 'Hotline E', ['Carla Dijk']);
    await save(page);
    await open4(page, 'Hotline E');
    await page.fill('#queuename', 'Hotline E2');
    await page.fill('#waitingtime', '45');
    await page.check(`#genrtabdatacheck_4_${await cellRow(page, 'genrtabdatacell_4_', 'Carla Dijk')}`);
    await page.click('#leftt1_4');
    await page.check(`#genltabdatacheck_4_${await cellRow(page, 'genltabdatacell_4_', 'Frank Gerrits')}`);
    await page.click('#right1_4');
    await save(page);
    await open4(page, 'Hotline E2');
    assert.strictEqual(await page.inputValue('#waitingtime'), '45');
    assert.deepStrictEqual(await members(page), ['Frank Gerrits']);
    await click(page, '#canceledit4');
    await click(page, '#butadminadd4');
    await page.fill('#queuename', 'Hotline E2');
    await save(page);
    assert.strictEqual(await page.textContent('#erroradmin'), "The name 'Hotline E2' is already used by a PBX user or group.");
}));

test('Delete deactivates the queue, removes its members and its PBX user', () => session(async page => {
    await addQueue(page, 'Hotline D', ['Carla Dijk']);
    await save(page);
    const id = qsql('Hotline D', 'queuenameid');
    await page.check(`#admincheck4_${await cellRow(page, 'admincell4_', 'Hotline D')}`);
    await click(page, '#butadmindelete4');
    assert.ok(await page.isVisible('#realdel4'));
    await page.click('#realdel4');
    await page.waitForSelector('#realdel4', { state: 'hidden' });
    await settle(page);
    assert.strictEqual(await cellRow(page, 'admincell4_', 'Hotline D'), undefined);
    assert.strictEqual(sql(`select active, (select count(*) from svg_ta_queuemembers where queuenameid = ${id}) from svg_ta_queuenames where queuenameid = ${id}`), '0|0');
    await click(page, '#butadminadd4');
    await page.fill('#queuename', 'Hotline D');
    await save(page);
    assert.strictEqual(qsql('Hotline D', 'queuenameid'), id, 'the name is free again on the PBX');
}));

test('Save without a name is refused with text 278 and stores nothing', () => session(async page => {
    const before = sql('select count(*) from svg_ta_queuenames');
    await click(page, '#butadminadd4');
    await save(page);
    assert.strictEqual(await page.textContent('#erroradmin'), 'Please enter a queue name.');
    assert.strictEqual(sql('select count(*) from svg_ta_queuenames'), before);
}));
