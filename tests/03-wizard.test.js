// The setup wizard from the first sign-in (no active queue) to the admin home.
const { test } = require('node:test');
const assert = require('node:assert');
const { open, click, settle, signIn, sql } = require('./page');

async function session(fn) {
    const { browser, page } = await open();
    try {
        await click(page, '#englishflag');
        await signIn(page);
        await fn(page);
    } finally { await browser.close(); }
}

const step = (page, n) => page.isVisible(`#pan00_${n}`);

test('the wizard goes 1, 2, 3, 4, 7 (Back on 2, 3 and 4) and Finish opens the admin home', () => session(async page => {
    assert.ok(await step(page, 1), 'no active queue: the wizard opens');
    await click(page, '#but01_1');
    assert.strictEqual(await page.textContent('#amount'), '0');
    assert.strictEqual(await page.textContent('#lab27wiz'), 'No valid license, or more active queues than licensed.');
    await click(page, '#but01_2');
    assert.strictEqual(await page.locator('[id^=textqueue]').count(), 0, 'no queue slot without a licence');
    await click(page, '#but01_3');
    assert.ok(await page.isVisible('#queue1'));
    for (const n of [4, 3, 2]) {
        await click(page, `#but02_${n}`);
        assert.ok(await step(page, n - 1), `Back from ${n}`);
    }
    for (const n of [1, 2, 3]) await click(page, `#but01_${n}`);
    await click(page, '#but01_4');
    assert.ok(await step(page, 7), 'steps 5 and 6 are skipped without the licence');
    await click(page, '#but01_7');
    assert.ok(await page.isVisible('#but100'), 'admin home');
    assert.ok(!(await step(page, 7)));
}));

const row = (page, t, name) => page.$$eval(`[id^=genltabdatacell_${t}_][id$=_2]`,
    (cells, n) => cells.find(c => c.textContent.trim() === n).id.split('_')[2], name);

// Opens wizard step 4 as Next on step 3 does.
async function step4(page) {
    await page.evaluate(() => {
        document.getElementById('HiddenFieldfunction').value = '3+';
        document.getElementById('CancelRef').click();
    });
    await settle(page);
}

// Adds a queue from the Queues list and returns its id.
async function addQueue(page, name) {
    if (!(await page.isVisible('#but103'))) await click(page, '#but101');
    await click(page, '#but103');
    await click(page, '#butadminadd4');
    await page.fill('#queuename', name);
    await page.click('#saveedit4');
    await page.waitForSelector('#butadminadd4');
    return sql(`select queuenameid from svg_ta_queuenames where queuename = '${name}' and active = 1`);
}

// The names shown on the right of double panel t.
const right = (page, t) => page.$$eval(`[id^=genrtabdatarow_${t}_]`, rows => rows
    .filter(r => r.style.display !== 'none').map(r => r.cells[1].textContent.trim()).sort());

test('step 4 without a queue stores no member; a new queue starts with nobody on the right', () => session(async page => {
    await step4(page);
    assert.strictEqual(await page.locator('#queue1 option').count(), 0);
    await page.dragAndDrop(`#genltabdatarow_1_${await row(page, 1, 'Eva Fischer')}`, '#pan6_1');
    await page.click('#but01_4');
    await page.waitForSelector('#pan00_7');
    assert.strictEqual(sql('select count(*) from svg_ta_queuemembers'), '0');
    await click(page, '#but01_7');
    await click(page, '#but101');
    await click(page, '#but103');
    await click(page, '#butadminadd4');
    assert.deepStrictEqual(await right(page, 4), []);
}));

test('step 4 assigns PBX users to a queue with skin and after-call mode; the queue form shows them', () => session(async page => {
    await click(page, '#but03_1');
    const q = await addQueue(page, 'Wizard line');
    await step4(page);
    await page.selectOption('#queue1', q);
    await settle(page);
    await page.selectOption('#skin1', 'Compact.skin');
    await page.selectOption('#aftercall1', '3');
    await page.check(`#genltabdatacheck_1_${await row(page, 1, 'Ben Claes')}`);
    await page.click('#right1_1');
    await page.dragAndDrop(`#genltabdatarow_1_${await row(page, 1, 'David Evers')}`, '#pan6_1');
    await page.click('#but01_4');
    await page.waitForSelector('#pan00_7');
    assert.strictEqual(sql('select u.name, u.aftercalltimemode from svg_ta_users u join svg_ta_queuemembers m ' +
        `on m.userid = u.userid where m.queuenameid = ${q} and u.active = 1 order by u.name`), 'Ben Claes|3\nDavid Evers|3');
    await click(page, '#but01_7');
    await click(page, '#but101');
    await click(page, '#but103');
    await page.check(`#admincheck4_${await page.$eval(`[id^=admincheckt4_][value="${q}"]`, e => e.id.split('_')[1])}`);
    await click(page, '#butadminedit4');
    assert.deepStrictEqual(await right(page, 4), ['Ben Claes', 'David Evers']);
    await click(page, '#canceledit4');
    await click(page, '#but102');
    await page.check(`#admincheck3_${await page.$$eval('[id^=admincell3_][id$=_2]',
        cells => cells.find(c => c.textContent.trim() === 'Ben Claes').id.split('_')[1])}`);
    await click(page, '#butadminedit3');
    assert.strictEqual(await page.inputValue('#skinedit3'), 'Compact.skin', 'the skin is in the PBX user');
}));

test('step 4 Back keeps the users moved to the selected queue', () => session(async page => {
    const q = await addQueue(page, 'Second line');
    await step4(page);
    await page.selectOption('#queue1', q);
    await settle(page);
    await page.dragAndDrop(`#genltabdatarow_1_${await row(page, 1, 'Carla Dijk')}`, '#pan6_1');
    await click(page, '#but02_4');
    assert.ok(await step(page, 3));
    await click(page, '#but01_3');
    assert.deepStrictEqual(await right(page, 1), ['Carla Dijk']);
    assert.strictEqual(sql(`select u.name from svg_ta_users u join svg_ta_queuemembers m on m.userid = u.userid where m.queuenameid = ${q}`), 'Carla Dijk');
}));
